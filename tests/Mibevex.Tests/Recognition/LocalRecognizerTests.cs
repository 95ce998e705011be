using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using NAudio.Wave;

namespace Mibevex.Tests.Recognition;

// Offline dictation as LiveRecognition runs it with a local model: the selected model's recogniser
// from RecognizerModelManager (loaded with the decoder.json shipped beside the program), fed by
// WavFileAsMicrophone in place of the microphone.
public sealed class LocalRecognizerTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "recognition-" + Guid.NewGuid());

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    private async Task<RecognizerModelManager> CreateModelManager()
    {
        TestModel.Write(Path.Combine(root, "models", "Test model"), Guid.NewGuid(), "Test model", "to", "hundrede", "og", "femogtyve", "tusind", "kroner");
        var manager = TestModel.CreateModelManager(new ApplicationInformation
        {
            ExeDirectory = AppContext.BaseDirectory,
            RecognizerModelsFolder = Path.Combine(root, "models"),
            PersonalRecognizerModelsFolder = Path.Combine(root, "personal"),
        }, new StoredUserSettings());
        await manager.UpdateAvailableModels();
        return manager;
    }

    private WavFileAsMicrophone Microphone(byte[] pcm)
    {
        string file = Path.Combine(root, "dictation.wav");
        using (var writer = new WaveFileWriter(file, new WaveFormat(16000, 16, 1)))
        {
            writer.Write(pcm, 0, pcm.Length);
        }
        return new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, file);
    }

    [Fact]
    public async Task DictatedNumberWordsComeBackPostProcessed()
    {
        using var manager = await CreateModelManager();
        using var recognizer = await manager.CreateRecognitionService(manager.SelectedLiveRecognizerModel!);
        // "to hundrede og femogtyve tusind kroner" (100 Hz to 600 Hz), then 0.8 s of silence: an endpoint.
        using var microphone = Microphone(TestModel.Pcm([(0.3, 0), .. Enumerable.Range(1, 6).SelectMany(i => new[] { (0.3, 100.0 * i), (0.2, 0) }), (0.6, 0)]));
        microphone.OnEndOfFile += (_, _) => recognizer.Stop();
        var results = new List<RecognitionResult>();
        recognizer.OnRecognition += (_, result) => { lock (results) { results.Add(result); } };

        await recognizer.RunAsync(microphone, "dictation.wav", CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(20));

        Assert.IsType<LocalRecognizer>(recognizer);
        Assert.Equal(RecognizerState.Ready, recognizer.State);
        var final = Assert.Single(results, r => r.Result.Final);
        Assert.Equal("to hundrede og femogtyve tusind kroner", final.Result.Hypotheses[0].Transcript);
        Assert.Equal("225000 kr.", final.Result.Hypotheses[0].ProcessedTranscript);
        // Partials share the id of the final that closes their utterance, post-processed too.
        Assert.Contains(results, r => !r.Result.Final && r.Id == final.Id && r.Result.Hypotheses[0].ProcessedTranscript == "200");
        Assert.All(results, r => Assert.Equal(RecognitionStatus.Success, r.Status));
    }

    [Fact]
    public async Task ForceStopLeavesWithoutTheFinalOfUndecodedAudio()
    {
        using var manager = await CreateModelManager();
        using var recognizer = await manager.CreateRecognitionService(manager.SelectedLiveRecognizerModel!);
        // A word and no silence after it: only the end of audio could close its utterance.
        using var microphone = Microphone(TestModel.Pcm((0.3, 0), (0.4, 200)));
        var endOfFile = new TaskCompletionSource();
        microphone.OnEndOfFile += (_, _) => endOfFile.TrySetResult();
        var results = new List<RecognitionResult>();
        recognizer.OnRecognition += (_, result) => { lock (results) { results.Add(result); } };

        var run = recognizer.RunAsync(microphone, "dictation.wav", CancellationToken.None);
        await endOfFile.Task.WaitAsync(TimeSpan.FromSeconds(20));
        await recognizer.ForceStopAsync(CancellationToken.None);
        await run.WaitAsync(TimeSpan.FromSeconds(20));

        Assert.Equal(RecognizerState.Ready, recognizer.State);
        Assert.DoesNotContain(results, r => r.Result.Final);
    }
}
