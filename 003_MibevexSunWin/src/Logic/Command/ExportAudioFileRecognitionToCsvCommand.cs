/*
 * Command that writes the current audio file's recognitions to a CSV file beside it, with the same
 * base name and .csv. It calls ExportUtility.ExportRecognitions with header, row and empty footer
 * writers. IsExporting is set for the run and cleared one second after the export call returns, or
 * at once when the file path has no directory. Rows are semicolon-delimited and every field is
 * quoted.
 */
using static System.Environment;
using System.IO;
using System.Text;
using System.Windows;
using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.Command;

public class ExportAudioFileRecognitionToCsvCommand : BaseCommand
{
    private readonly RecognizeFromFile recognizeFromFile;
    /// <summary>
    /// Separator written after every field but the last. WriteHeader writes the same ';' as a
    /// literal.
    /// </summary>
    private const string csvDelimiter = ";";

    public ExportAudioFileRecognitionToCsvCommand(RecognizeFromFile RecognizeFromFile)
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
        // Path.GetDirectoryName returns null for a root path or a null file, so the export is
        // skipped with a message and the flag is reset.
        var directory = Path.GetDirectoryName(recognizeFromFile.File);
        if (directory is null)
        {
            MessageBox.Show("Failed to get the directory name of: " + recognizeFromFile.File);
            recognizeFromFile.IsExporting = false;
            return;
        }
        ExportUtility.ExportRecognitions(
            fileName: Path.Combine(directory, Path.GetFileNameWithoutExtension(recognizeFromFile.File) + ".csv"),
            fileType: "csv",
            typeDescription: "Comma seperated file",
            recognitions: recognizeFromFile.Recognitions.ToList(),
            recognitionWrite: WriteRecognition,
            exportHeaderWrite: WriteHeader,
            exportFooterWrite: (output) => { }
        );

        Task.Run(async () =>
        {
            await Task.Delay(1000);
            recognizeFromFile.IsExporting = false;
        });
    }

    internal static void WriteRecognition(StringBuilder output, VttExport.RecognitionExportInfo info)
    {
        output.Append($"\"{ToCsvTime(info.StartTime)}\"{csvDelimiter}");
        output.Append($"\"{ToCsvTime(info.EndTime)}\"{csvDelimiter}");
        output.Append($"\"{ToCsvTime(info.Duration)}\"{csvDelimiter}");
        // Text is trimmed. A null FormattedText leaves an empty quoted field, because null?.Trim()
        // interpolates as "".
        output.Append($"\"{info.FormattedText?.Trim()}\"{NewLine}");
    }

    internal static void WriteHeader(StringBuilder output)
    {
        output.Append("\"Start time\";");
        output.Append("\"End time\";");
        output.Append("\"Duration\";");
        output.Append($"\"Text\"{NewLine}");
    }

    private static string ToCsvTime(TimeSpan time)
    {
        // Hours come from TotalHours, so spans over a day keep counting: 1 day 2 h 3 min 4.005 s
        // gives "26:03:04:005". A colon, not a dot, comes before the milliseconds.
        return $"{((int)time.TotalHours).ToString("00")}:{time.Minutes.ToString("00")}:{time.Seconds.ToString("00")}:{time.Milliseconds.ToString("000")}";
    }
}
