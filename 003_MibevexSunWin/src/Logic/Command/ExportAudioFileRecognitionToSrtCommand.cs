/*
 * Command that writes the current audio file's recognitions to a SubRip subtitle file beside it,
 * with the same base name and .srt. It calls ExportUtility.ExportRecognitions with only a
 * per-entry writer. IsExporting is set during the run and cleared one second later, or right away
 * if no directory can be taken from the path.
 */
using static System.Environment;
using System.IO;
using System.Text;
using System.Windows;
using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.Command;

public class ExportAudioFileRecognitionToSrtCommand : BaseCommand
{
    private readonly RecognizeFromFile recognizeFromFile;

    public ExportAudioFileRecognitionToSrtCommand(RecognizeFromFile RecognizeFromFile)
    {
        recognizeFromFile = RecognizeFromFile;
        recognizeFromFile.Recognitions.CollectionChanged += (s, e) => { InvokeCanExecuteChangedEvent(); };
    }

    public override bool CanExecute(object parameter)
    {
        return recognizeFromFile.Recognitions.Count > 0;
    }

    public override void Execute(object parameter)
    {
        recognizeFromFile.IsExporting = true;
        var directory = Path.GetDirectoryName(recognizeFromFile.File);
        if (directory is null)
        {
            MessageBox.Show("Failed to get the directory name of: " + recognizeFromFile.File);
            recognizeFromFile.IsExporting = false;
            return;
        }
        ExportUtility.ExportRecognitions(
            fileName: Path.Combine(directory, Path.GetFileNameWithoutExtension(recognizeFromFile.File) + ".srt"),
            fileType: "srt",
            typeDescription: "SubRip Subtitle file",
            recognitions: recognizeFromFile.Recognitions.ToList(),
            recognitionWrite: WriteRecognition);

        Task.Run(async () =>
        {
            await Task.Delay(1000);
            recognizeFromFile.IsExporting = false;
        });
    }

    internal static void WriteRecognition(StringBuilder output, VttExport.RecognitionExportInfo info)
    {
        // Cues are numbered from 1, so Index 0 becomes cue 1.
        output.Append($"{info.Index + 1}{NewLine}");
        output.Append($"{ToSrtTime(info.StartTime)} --> {ToSrtTime(info.EndTime)}{NewLine}");
        // Every line of the text gets a "- " prefix: "Hi" + NewLine + "Yes" becomes "- Hi" +
        // NewLine + "- Yes".
        var formattedText = "- " + info.FormattedText.Replace(NewLine, NewLine + "- ");
        output.Append($"{formattedText}");
        // Two NewLines end the text line and add the blank line that separates cues.
        output.Append($"{NewLine}");
        output.Append($"{NewLine}");
    }

    private static string ToSrtTime(TimeSpan time)
    {
        // Same layout as the CSV time but with a comma before the milliseconds, e.g. 1 h 2 min 3.4
        // s gives "01:02:03,400".
        return $"{((int)time.TotalHours).ToString("00")}:{time.Minutes.ToString("00")}:{time.Seconds.ToString("00")},{time.Milliseconds.ToString("000")}";
    }
}
