using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;
using NAudio.Wave;

namespace Mibevex.Tests.Recognition;

// RecognizeFromFile.Run shows its failures in WPF message boxes, so it can't run here: the test
// takes its steps (the selected model's recogniser from RecognizerModelManager, fed by
// WavFileAsMicrophone over AudioConverter.GetWavStream, stopped at the end of the file, each final
// paired with its text formatted after the text before it) and hands the pairs to what the export
// commands write below their save dialog.
public sealed class AudioFileExportTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "audio-file-export-" + Guid.NewGuid());

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    [Fact]
    public async Task RecognisedWavFileIsExportedAsTextSrtVttAndCsvWithItsTimes()
    {
        TestModel.Write(Path.Combine(root, "models", "Test model"), Guid.NewGuid(), "Test model");
        using var manager = TestModel.CreateModelManager(new ApplicationInformation
        {
            ExeDirectory = AppContext.BaseDirectory,
            RecognizerModelsFolder = Path.Combine(root, "models"),
            PersonalRecognizerModelsFolder = Path.Combine(root, "personal"),
        }, new StoredUserSettings());
        await manager.UpdateAvailableModels();
        // "med dig" (0-1.4 s), then "hej" (1.4-2.6 s) closed by the end of the file.
        string file = Path.Combine(root, "dictation.wav");
        var pcm = TestModel.Pcm((0.3, 0), (0.4, 200), (0.3, 0), (0.4, 300), (0.8, 0), (0.4, 100), (0.1, 0));
        using (var writer = new WaveFileWriter(file, new WaveFormat(16000, 16, 1)))
        {
            writer.Write(pcm, 0, pcm.Length);
        }

        var recognizer = await manager.CreateRecognitionService(manager.SelectedLiveRecognizerModel!);
        using var wav = AudioConverter.GetWavStream(file, true, Path.Combine(root, "resampled.wav"), NullLogger.Instance);
        using var microphone = new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, wav);
        microphone.OnEndOfFile += (_, _) => recognizer.Stop();
        var recognitions = new List<(string, RecognitionResult)>();
        string text = "";
        recognizer.OnRecognition += (_, result) =>
        {
            if (result.Result.Final)
            {
                string formatted = new PrepareTextForInsertion().Format(result.Result.Hypotheses[0].ProcessedTranscript, new SunTextBox(text, text.Length));
                text += formatted;
                recognitions.Add((formatted, result));
            }
        };
        await recognizer.RunAsync(microphone, file, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(20));
        recognizer.Dispose();

        Assert.Equal(["Med dig", " hej"], recognitions.Select(r => r.Item1));
        static string Lines(string value) => value.ReplaceLineEndings(Environment.NewLine);
        Assert.Equal("Med dig hej", ExportUtility.FormatRecognitions(recognitions, ExportAudioFileRecognitionToTextCommand.WriteRecognition));
        Assert.Equal(Lines("""
            1
            00:00:00,000 --> 00:00:01,400
            - Med dig

            2
            00:00:01,400 --> 00:00:02,600
            -  hej


            """), ExportUtility.FormatRecognitions(recognitions, ExportAudioFileRecognitionToSrtCommand.WriteRecognition));
        Assert.Equal(Lines("""
            WEBVTT

            00:00:00.000 --> 00:00:01.400
            Med dig

            00:00:01.400 --> 00:00:02.600
             hej


            """), ExportUtility.FormatRecognitions(recognitions, ExportAudioFileRecognitionToVttCommand.WriteRecognition, ExportAudioFileRecognitionToVttCommand.WriteHeader));
        Assert.Equal(Lines("""
            "Start time";"End time";"Duration";"Text"
            "00:00:00:000";"00:00:01:400";"00:00:01:400";"Med dig"
            "00:00:01:400";"00:00:02:600";"00:00:01:200";"hej"

            """), ExportUtility.FormatRecognitions(recognitions, ExportAudioFileRecognitionToCsvCommand.WriteRecognition, ExportAudioFileRecognitionToCsvCommand.WriteHeader));
    }
}
