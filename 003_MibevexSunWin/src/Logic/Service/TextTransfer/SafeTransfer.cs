/*
 * Inserts text directly only when the reader found both the box text and a caret position. Any gap
 * in that information sends the text to the dictation box instead.
 */
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class SafeTransfer : BaseTransfer
{
    public SafeTransfer(ITextBoxReader textBlockReader, IPrepareTextForInsertion prepareTextForInsertion, IDictationBox dictationBox, ITextTransfer textTransfer, DedicatedApplicationTransfer dedicatedApplicationTransfer, ILogger<SafeTransfer> logger)
        : base(textBlockReader, prepareTextForInsertion, dictationBox, textTransfer, dedicatedApplicationTransfer, logger)
    {
    }

    protected override void ExecuteTextAction(TextBoxResult existingText, ActionText actionText)
    {
        logger.LogInformation("Executes Text Action");

        // All three checks are needed, because FoundResult alone does not guarantee Text or Caret,
        // and Caret.Value would throw on null. For example, text found but no caret goes to the
        // dictation box.
        if (existingText.FoundResult && existingText.Caret is not null && existingText.Text is not null)
        {
            logger.LogDebug("Writes with full text and caret information.");
            TransferText(actionText.Text, new SunTextBox(existingText.Text, existingText.Caret.Value));
        }
        else
        {
            logger.LogDebug("Does not have text and caret information, writes to dictation box.");
            WriteToDictationBox(actionText.Text);
        }
    }
}
