/*
 * Command that puts the text recognized from an audio file on the clipboard as Unicode text. It is
 * enabled only while RecognizeFromFile holds at least one recognition, and every change to that
 * collection raises CanExecuteChanged.
 */
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class ExportAudioFileRecognitionToClipboardCommand : BaseCommand
{
    private readonly RecognizeFromFile recognizeFromFile;
    private readonly ILogger<ExportAudioFileRecognitionToClipboardCommand> logger;

    public ExportAudioFileRecognitionToClipboardCommand(RecognizeFromFile RecognizeFromFile, ILogger<ExportAudioFileRecognitionToClipboardCommand> logger)
    {
        recognizeFromFile = RecognizeFromFile;
        this.logger = logger;
        recognizeFromFile.Recognitions.CollectionChanged += (s, e) => { InvokeCanExecuteChangedEvent(); };
    }

    public override bool CanExecute(object parameter)
    {
        return recognizeFromFile.Recognitions.Count > 0;
    }

    public override void Execute(object parameter)
    {
        // Each LF becomes CR LF, so "a\nb" is placed on the clipboard as "a\r\nb".
        var text = recognizeFromFile.RecognitionText
            .Replace("\n", "\r\n");
        logger.LogInformation($"Export audio file text to Clipboard - Sets text in Clipboard: '{text}'");

        // These System.Windows.Forms clipboard calls need an STA thread, so Execute has to run on
        // the UI thread. The clipboard is emptied first so that no earlier format stays beside the
        // new text.
        System.Windows.Forms.Clipboard.Clear();
        // Replace for UNICODE support => https://stackoverflow.com/questions/16903163/clipboard-special-characters-kept-getting-question-mark/16911641#16911641
        System.Windows.Forms.Clipboard.SetDataObject(new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.UnicodeText, text), false);

        System.Windows.Forms.Clipboard.SetText(text, System.Windows.Forms.TextDataFormat.UnicodeText);
    }
}
