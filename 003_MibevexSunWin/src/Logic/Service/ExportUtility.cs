using System.IO;
using System.Text;
using System.Windows;
using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.Sun.Shared.Model;
using Microsoft.Win32;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Saves recognitions to a file the user picks. The content is written by 008's
/// VttExport.ExportRecognitions with the caller's writers; each recognition's FormattedText is the
/// text paired with it.
/// </summary>
public static class ExportUtility
{
    /// <summary>
    /// fileName is the suggested file (its folder is where the dialog opens); fileType is the
    /// extension without a dot, typeDescription names it in the dialog's filter. Nothing is written
    /// when the user cancels; a failed export is shown to the user.
    /// </summary>
    public static void ExportRecognitions(
        string fileName,
        string fileType,
        string typeDescription,
        IEnumerable<(string, RecognitionResult)> recognitions,
        Action<StringBuilder, VttExport.RecognitionExportInfo> recognitionWrite,
        Action<StringBuilder>? exportHeaderWrite = null,
        Action<StringBuilder>? exportFooterWrite = null)
    {
        var saveFileDialog = new SaveFileDialog
        {
            FileName = Path.GetFileName(fileName),
            DefaultExt = "." + fileType,
            Filter = $"{typeDescription} (*.{fileType})|*.{fileType}"
        };
        var directory = Path.GetDirectoryName(fileName);
        if (!string.IsNullOrEmpty(directory))
        {
            saveFileDialog.InitialDirectory = directory;
        }
        if (saveFileDialog.ShowDialog() != true)
        {
            return;
        }

        try
        {
            var content = FormatRecognitions(recognitions, recognitionWrite, exportHeaderWrite, exportFooterWrite);
            File.WriteAllText(saveFileDialog.FileName, content, Encoding.UTF8);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                string.Format(Localize.Value<string>("ExportRecognitions.FailedToExport.Message"), saveFileDialog.FileName, ex.Message),
                Localize.Value<string>("ExportRecognitions.FailedToExport.Title"),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// The file's content, written by 008's VttExport.ExportRecognitions with the caller's
    /// writers; each recognition's text is handed to recognitionWrite as FormattedText.
    /// </summary>
    internal static string FormatRecognitions(
        IEnumerable<(string, RecognitionResult)> recognitions,
        Action<StringBuilder, VttExport.RecognitionExportInfo> recognitionWrite,
        Action<StringBuilder>? exportHeaderWrite = null,
        Action<StringBuilder>? exportFooterWrite = null)
    {
        var items = recognitions.ToList();
        return new VttExport().ExportRecognitions(
            items.Select(x => x.Item2),
            (output, info) =>
            {
                info.FormattedText = items[info.Index].Item1;
                recognitionWrite(output, info);
            },
            exportHeaderWrite ?? (_ => { }),
            exportFooterWrite ?? (_ => { }));
    }
}
