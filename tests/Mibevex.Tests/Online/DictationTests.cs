using Mibevex.AudioIn;
using Mibevex.DictionaryBackend.ApiClient;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Tests.Startup;
using Microsoft.Extensions.DependencyInjection;
using NAudio.Utils;
using NAudio.Wave;
using Newtonsoft.Json;

namespace Mibevex.Tests.Online;

/// <summary>
/// Dictation as LiveRecognition and the word report run it: the client's container pointed at the
/// stand-in server, the selected online model's recogniser from RecognizerModelManager, fed by
/// WavFileAsMicrophone and stopped at the end of the file (the word report's RecognizeFromMemoryStream
/// can't run here: it shows its failures in a WPF message box). The login's windows are taken just
/// below: the user signed in on an earlier start (the stored token) and has answered the privacy
/// policies; the microphone check doesn't open (ClientContainer.StandInForTheDesktop).
/// </summary>
public sealed class DictationTests : IDisposable
{
    private const int SampleRate = 16000;
    private readonly string workfolder = Directory.CreateTempSubdirectory("dictation-").FullName;

    public void Dispose() => Directory.Delete(workfolder, true);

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

    private static MemoryStream Wav(byte[] pcm)
    {
        var wav = new MemoryStream();
        using (var writer = new WaveFileWriter(new IgnoreDisposeStream(wav), new WaveFormat(SampleRate, 16, 1)))
        {
            writer.Write(pcm, 0, pcm.Length);
        }
        wav.Position = 0;
        return wav;
    }

    private async Task<ServiceProvider> LogInAsync(OnlineTestHost host)
    {
        // The user answered the privacy policies in their window and signed in on an earlier start.
        var token = await host.SignInAsync("anna");
        var master = host.MasterClientFactory.CreateAuthenticated();
        var policies = await master.GetLatestPrivacyPoliciesAsync();
        foreach (var policy in new[] { policies.UseOfSpeechRecognition!, policies.DataForPersonalUsage!, policies.DataToImproveTheSystem! })
        {
            await master.UpdatePrivacyPolicyUserResponseAsync(policy.Id, true, policy.Texts.First().Id);
        }
        var services = ClientContainer.BuildAsStartupDoes(ClientContainer.PrepareWorkfolder(workfolder),
            $"--Connection:Server={host.Connection.Server}", $"--DictionaryBackendUrl={host.Connection.GetHttpUrl("/DictionaryApi/")}");
        ClientContainer.StandInForTheDesktop(services);
        var provider = services.BuildServiceProvider().InitializeBuiltInSpeechCommands();
        provider.GetRequiredService<StoredUserSettings>().EncryptedAuthenticationToken = EncryptionService.Encrypt(JsonConvert.SerializeObject(token));
        // As CheckServerConnectionCommand connects, then the login.
        var onlineClient = provider.GetRequiredService<OnlineClient>();
        Assert.True(await onlineClient.UpdateIsConnectedToServer());
        Assert.True(await onlineClient.UpdateIsLoggedIn());
        await provider.GetRequiredService<RecognizerModelManager>().UpdateAvailableModels();
        return provider;
    }

    private static async Task<List<RecognitionResult>> DictateAsync(ServiceProvider client, byte[] pcm, Guid? sessionId = null, bool isWordReport = false)
    {
        var manager = client.GetRequiredService<RecognizerModelManager>();
        using var recognizer = await manager.CreateRecognitionService(manager.SelectedLiveRecognizerModel!, sessionId, isWordReport);
        using var microphone = new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, new WaveFileReader(Wav(pcm)));
        microphone.OnEndOfFile += (_, _) => recognizer.Stop();
        var results = new List<RecognitionResult>();
        recognizer.OnRecognition += (_, result) => { lock (results) { results.Add(result); } };

        await recognizer.RunAsync(microphone, "test microphone", CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(20));

        Assert.Equal(RecognizerState.Ready, recognizer.State);
        return results;
    }

    [Fact]
    public async Task DictatedAudioComesBackAsOneFinalResultPerUtterance()
    {
        await using var host = await OnlineTestHost.StartAsync();
        await using var client = await LogInAsync(host);

        var results = await DictateAsync(client, Pcm(0.6, 0.4));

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
        await using var client = await LogInAsync(host);
        var model = client.GetRequiredService<RecognizerModelManager>().SelectedLiveRecognizerModel!;
        var dictionary = client.GetRequiredService<IDictionaryBackendClient>();
        var pcm = Pcm(0.5);
        var masterSessionId = Guid.NewGuid();

        var build = await dictionary.DoesBuildExistAsync(model.Id, CancellationToken.None);
        Assert.Single(await DictateAsync(client, pcm, masterSessionId, isWordReport: true), x => x.Result.Final);
        // As ReportWordViewModel sends the report after the recognition; the server takes it only for a word-report session.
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
        await using var client = await LogInAsync(host);
        var word = Word();
        var audioId = Guid.NewGuid();
        // As AcousticPronunciationViewModel saves a recorded pronunciation.
        var command = new SpeechCommand
        {
            Name = "Mibevex",
            IsEnabled = true,
            IsFullWord = true,
            IsTriggerIsolated = false,
            Triggers = [AcousticPronunciationTrigger.Serialize(Wav(word).ToArray(), audioId)],
            Actions = [new ActionText { Text = "Mibevex" }]
        };
        await host.UserService.SaveClientApplicationSpeechCommands(Guid.Empty, JsonConvert.SerializeObject(new SpeechCommandFileContainer([command]), Formatting.None), CancellationToken.None);

        var silence = new byte[SampleRate];
        var results = await DictateAsync(client, [.. silence, .. word, .. silence]);

        var recognized = Assert.Single(Assert.Single(results, x => x.Result.Final).Result.Hypotheses[0].Words);
        Assert.Equal(AcousticPronunciationTrigger.CreateTriggerName(command, audioId.ToString()), recognized.Orthography);
        Assert.Equal(audioId.ToString(), recognized.AcousticPronunciation?.AcousticPronunciationId);
    }
}
