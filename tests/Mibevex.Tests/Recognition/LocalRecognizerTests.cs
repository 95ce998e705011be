using Mibevex.AudioIn;
using Mibevex.Kaldi;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;
using NAudio.Wave;

namespace Mibevex.Tests.Recognition;

// Recognises a WAV file the way RecognizeFromFile does: the model LocalClient lists, loaded with
// the decoder.json shipped beside the program, a LocalRecognizer fed by WavFileAsMicrophone over
// AudioConverter.GetWavStream, stopped at the end of the file.
public sealed class LocalRecognizerTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "recognition-" + Guid.NewGuid());
    private readonly Guid modelId = Guid.NewGuid();

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    private async Task<(LocalRecognizer Recognizer, KaldiFasterDecoderFactory Factory)> CreateRecognizer()
    {
        TestModel.Write(Path.Combine(root, "models", "Test model"), modelId, "Test model");
        var applicationInformation = new ApplicationInformation
        {
            RecognizerModelsFolder = Path.Combine(root, "models"),
            PersonalRecognizerModelsFolder = Path.Combine(root, "personal"),
        };
        var localClient = new LocalClient(applicationInformation, new LocalRecognizerSettings(), NullLogger<LocalClient>.Instance);
        var model = new AvailableRecognizerModel((await localClient.UpdateAvailableRecognizers()).Single());

        // RecognizerModelManager lays decoder.json from the exe folder over the model's settings.
        var decoderConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<object, object>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "decoder.json")));
        var factory = KaldiFasterDecoderFactory.Create(model.LocalRecognizer!.Folder, 16000, decoderConfig);
        return (new LocalRecognizer(factory, model, new LocalPostProcessorSettings()), factory);
    }

    private string WriteWav(byte[] pcm)
    {
        string file = Path.Combine(root, "dictation.wav");
        using var writer = new WaveFileWriter(file, new WaveFormat(16000, 16, 1));
        writer.Write(pcm, 0, pcm.Length);
        return file;
    }

    [Fact]
    public async Task WavFileGivesFinalRecognitionsWithTheirTimes()
    {
        var (recognizer, factory) = await CreateRecognizer();
        using var _ = factory;
        // "med dig", 0.8 s of silence (an endpoint), then "hej" ending with the file: its final
        // result only comes from the end of audio that Stop asks for.
        string file = WriteWav(TestModel.Pcm((0.3, 0), (0.4, 200), (0.3, 0), (0.4, 300), (0.8, 0), (0.4, 100), (0.1, 0)));
        using var wav = AudioConverter.GetWavStream(file, true, Path.Combine(root, "resampled.wav"), NullLogger.Instance);
        using var microphone = new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, wav);
        microphone.OnEndOfFile += (_, _) => recognizer.Stop();
        var results = new List<RecognitionResult>();
        recognizer.OnRecognition += (_, result) => { lock (results) { results.Add(result); } };

        await recognizer.RunAsync(microphone, file, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(20));
        recognizer.Dispose();

        Assert.Equal(RecognizerState.Ready, recognizer.State);
        var finals = results.Where(r => r.Result.Final).ToList();
        Assert.Equal(new[] { "med dig", "hej" }, finals.Select(r => r.Result.Hypotheses[0].Transcript));
        Assert.All(finals, r => Assert.False(string.IsNullOrEmpty(r.Result.Hypotheses[0].ProcessedTranscript)));
        Assert.Equal(new[] { 0.0, 1.4 }, finals.Select(r => Math.Round(r.SegmentStart, 3)));
        Assert.Equal(new[] { 1.4, 1.2 }, finals.Select(r => Math.Round(r.SegmentLength, 3)));
        Assert.All(results, r => Assert.Equal(RecognitionStatus.Success, r.Status));
        // Partials share the id of the final that closes their utterance; each utterance has its own.
        Assert.NotEqual(finals[0].Id, finals[1].Id);
        Assert.Contains(results, r => !r.Result.Final && r.Id == finals[0].Id && r.Result.Hypotheses[0].Transcript == "med");
        Assert.Single(results.Select(r => r.SessionId).Distinct());
    }

    [Fact]
    public async Task ForceStopLeavesWithoutTheFinalOfUndecodedAudio()
    {
        var (recognizer, factory) = await CreateRecognizer();
        using var _ = factory;
        // A word and no silence after it: only the end of audio could close its utterance.
        string file = WriteWav(TestModel.Pcm((0.3, 0), (0.4, 200)));
        using var wav = AudioConverter.GetWavStream(file, true, Path.Combine(root, "resampled.wav"), NullLogger.Instance);
        using var microphone = new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, wav);
        var endOfFile = new TaskCompletionSource();
        microphone.OnEndOfFile += (_, _) => endOfFile.TrySetResult();
        var results = new List<RecognitionResult>();
        recognizer.OnRecognition += (_, result) => { lock (results) { results.Add(result); } };

        var run = recognizer.RunAsync(microphone, file, CancellationToken.None);
        await endOfFile.Task.WaitAsync(TimeSpan.FromSeconds(20));
        await recognizer.ForceStopAsync(CancellationToken.None);
        await run.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.Equal(RecognizerState.Ready, recognizer.State);
        Assert.DoesNotContain(results, r => r.Result.Final);
        recognizer.Dispose();
    }
}
