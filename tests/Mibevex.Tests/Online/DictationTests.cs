using System.Net.Http.Headers;
using System.Net.WebSockets;
using Mibevex.DictionaryBackend.ApiClient;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging.Abstractions;
using NAudio.Utils;
using NAudio.Wave;
using Newtonsoft.Json;

namespace Mibevex.Tests.Online;

/// <summary>
/// OnlineRecognizer can't be built here yet: it takes OnlineClient, which stays out of the build
/// until ValidateMicrophone and SpeechCommandsService build. These tests open the speech socket
/// as OnlineRecognizer.CreateSocket does and feed it as its microphone handler does.
/// </summary>
public class DictationTests
{
    private const int SampleRate = 16000;

    /// <summary>16 kHz 16-bit mono PCM: silence, then each tone for its length followed by 0.7 s of silence.</summary>
    private static byte[] Pcm(params double[] toneSeconds)
    {
        var samples = new List<short>(new short[SampleRate / 2]);
        foreach (var seconds in toneSeconds)
        {
            for (int i = 0; i < seconds * SampleRate; i++)
            {
                samples.Add((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / SampleRate)));
            }
            samples.AddRange(new short[SampleRate * 7 / 10]);
        }
        return samples.SelectMany(BitConverter.GetBytes).ToArray();
    }

    private static async Task<List<RecognitionResult>> DictateAsync(OnlineTestHost host, SunAuthenticationToken token, Guid modelId, byte[] pcm, Guid? sessionId = null, bool isWordReport = false)
    {
        var url = new UrlFactory(host.Connection).GetWebsocketSpeechUrl(SampleRate, 1, modelId.ToString(), "test microphone", sessionId, "SunWin version 1.0.0.0", isWordReport);
        var factory = new SpeechRecognizerSocketFactory(new SpeechRecognizerSocketMonitor(NullLogger<SpeechRecognizerSocketMonitor>.Instance));
        await using ISpeechRecognizerSocket socket = factory.Create(new Uri(url), new SpeechRecognizerSocketOptions { Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken) }, "model");

        await socket.ConnectAsync();
        // One buffer per 100 ms, as a microphone delivers them.
        foreach (var buffer in pcm.Chunk(SampleRate / 10 * 2))
        {
            socket.SendBytes(buffer);
        }
        socket.SendEndOfStream();
        var results = new List<RecognitionResult>();
        await foreach (var result in socket.Results.ReadAllAsync())
        {
            results.Add(result);
        }
        Assert.Equal(WebSocketCloseStatus.NormalClosure, (await socket.Completion).Status);
        return results;
    }

    [Fact]
    public async Task DictatedPcmComesBackAsOneFinalResultPerUtterance()
    {
        await using var host = await OnlineTestHost.StartAsync();
        var token = await host.SignInAsync("anna");
        var model = (await host.UserService.GetRecognizers()).Recognizers.First();

        var results = await DictateAsync(host, token, model.Id, Pcm(0.6, 0.4));

        var finals = results.Where(x => x.Result.Final).ToList();
        Assert.Equal(2, finals.Count);
        Assert.All(finals, x => Assert.NotEmpty(x.Result.Hypotheses));
        Assert.InRange(finals[0].SegmentStart, 0.4, 0.6);
        Assert.InRange(finals[1].SegmentStart, finals[0].SegmentStart + 1.0, finals[0].SegmentStart + 1.6);
        Assert.Equal(1, await host.MasterClientFactory.CreateAuthenticated().CountUserSessionsAsync(null, null));
    }

    [Fact]
    public async Task AWordReportIsCreatedForTheRecordedWordReportSession()
    {
        await using var host = await OnlineTestHost.StartAsync();
        var token = await host.SignInAsync("anna");
        var model = (await host.UserService.GetRecognizers()).Recognizers.First();
        using var httpClient = new HttpClient { BaseAddress = new Uri(host.Connection.GetHttpUrl("/DictionaryApi/")) };
        var dictionary = new DictionaryBackendClient(host.TokenService, httpClient);
        var pcm = Pcm(0.5);
        var masterSessionId = Guid.NewGuid();

        var build = await dictionary.DoesBuildExistAsync(model.Id, CancellationToken.None);
        await DictateAsync(host, token, model.Id, pcm, masterSessionId, isWordReport: true);
        var reportId = await dictionary.CreateAsync(new CreateReportDTO
        {
            RecognizerId = model.Id,
            AdditionalInformation = new Dictionary<string, string> { ["Comment"] = "a name" },
            ReportType = ReportType.Missing,
            Sentence = "Hej Mibevex",
            Word = "Mibevex",
            UserName = "anna",
            UtcTime = DateTime.UtcNow,
            MasterSessionId = masterSessionId,
            StartTimeInMasterSession = TimeSpan.Zero,
            LengthInMasterSession = TimeSpan.FromSeconds(pcm.Length / 2.0 / SampleRate),
            WordTimeInMasterSession = TimeSpan.Zero
        });

        Assert.True(build.Exists && build.RecognizerBuild is not null);
        Assert.NotEqual(Guid.Empty, reportId);
    }

    /// <summary>A spoken-word stand-in: 0.5 s of tone whose loudness rises and falls twice.</summary>
    private static byte[] Word()
    {
        int length = SampleRate / 2;
        return Enumerable.Range(0, length)
            .Select(i => (short)(9000 * Math.Pow(Math.Sin(2 * Math.PI * i / length), 2) * Math.Sin(2 * Math.PI * 300 * i / SampleRate)))
            .SelectMany(BitConverter.GetBytes).ToArray();
    }

    [Fact]
    public async Task ASavedAcousticPronunciationIsRecognizedAsItsSpeechCommandsTrigger()
    {
        await using var host = await OnlineTestHost.StartAsync();
        var token = await host.SignInAsync("anna");
        var model = (await host.UserService.GetRecognizers()).Recognizers.First();
        var word = Word();
        using var wav = new MemoryStream();
        using (var writer = new WaveFileWriter(new IgnoreDisposeStream(wav), new WaveFormat(SampleRate, 16, 1)))
        {
            writer.Write(word, 0, word.Length);
        }
        var audioId = Guid.NewGuid();
        // As AcousticPronunciationViewModel saves a recorded pronunciation.
        var command = new SpeechCommand
        {
            Name = "Mibevex",
            IsEnabled = true,
            IsFullWord = true,
            IsTriggerIsolated = false,
            Triggers = [AcousticPronunciationTrigger.Serialize(wav.ToArray(), audioId)],
            Actions = [new ActionText { Text = "Mibevex" }]
        };
        await host.UserService.SaveClientApplicationSpeechCommands(Guid.Empty, JsonConvert.SerializeObject(new SpeechCommandFileContainer([command]), Formatting.None), CancellationToken.None);

        var silence = new byte[SampleRate];
        var results = await DictateAsync(host, token, model.Id, [.. silence, .. word, .. silence]);

        var recognized = Assert.Single(Assert.Single(results, x => x.Result.Final).Result.Hypotheses[0].Words);
        Assert.Equal(AcousticPronunciationTrigger.CreateTriggerName(command, audioId.ToString()), recognized.Orthography);
        Assert.Equal(audioId.ToString(), recognized.AcousticPronunciation?.AcousticPronunciationId);
    }
}
