/*
 * Command that saves the current audio file's recognized text to a .txt file beside it via
 * ExportUtility.ExportRecognitions. It is enabled only when recognitions exist. IsExporting is
 * true for the run and reset one second after the export call, or immediately when the path has no
 * directory.
 */
using static System.Environment;
using System.IO;
using System.Text;
using System.Windows;
using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.Command;

public class ExportAudioFileRecognitionToTextCommand : BaseCommand
{
    private readonly RecognizeFromFile recognizeFromFile;

    public ExportAudioFileRecognitionToTextCommand(RecognizeFromFile RecognizeFromFile)
    {
        recognizeFromFile = RecognizeFromFile;
        // Every add, remove or reset in Recognitions re-evaluates CanExecute through
        // CanExecuteChanged.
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
            fileName: Path.Combine(directory, Path.GetFileNameWithoutExtension(recognizeFromFile.File) + ".txt"),
            fileType: "txt",
            typeDescription: "Text file",
            recognitions: recognizeFromFile.Recognitions.ToList(),
            recognitionWrite: WriteRecognition);

        // The delay runs on a pool thread, so IsExporting is cleared off the UI thread.
        Task.Run(async () =>
        {
            await Task.Delay(1000);
            recognizeFromFile.IsExporting = false;
        });
    }

    internal static void WriteRecognition(StringBuilder output, VttExport.RecognitionExportInfo info)
    {
        // Appends FormattedText alone and adds no separator or line break of its own.
        output.Append(info.FormattedText);
    }
}
