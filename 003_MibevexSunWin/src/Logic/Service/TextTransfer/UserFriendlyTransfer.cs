/*
 * Inserts text using the best information the reader provides. With text and caret it inserts
 * directly. With text alone it guesses the caret from how the text changed since the previous
 * insertion. Otherwise it writes to the dictation box.
 */
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class UserFriendlyTransfer : BaseTransfer
{
    /// <summary>
    /// Holds the box text from before the previous insertion; it lives as long as this instance and
    /// is cleared when a new text box is detected.
    /// </summary>
    private OnlyTextAssumption onlyTextAssumption = new OnlyTextAssumption();

    public UserFriendlyTransfer(ITextBoxReader textBlockReader, IPrepareTextForInsertion prepareTextForInsertion, IDictationBox dictationBox, ITextTransfer textTransfer, DedicatedApplicationTransfer dedicatedApplicationTransfer, ILogger<UserFriendlyTransfer> logger)
        : base(textBlockReader, prepareTextForInsertion, dictationBox, textTransfer, dedicatedApplicationTransfer, logger)
    {
    }

    protected override void ExecuteTextAction(TextBoxResult existingText, ActionText actionText)
    {
        logger.LogInformation("Executes Text Action");

        // Resetting first keeps text from an earlier box from skewing the caret guess in a new
        // one.
        if (IsNewTextBox(existingText))
        {
            onlyTextAssumption.Reset();
        }

        if (existingText.FoundResult && existingText.Caret is not null && existingText.Text is not null)
        {
            logger.LogDebug("Writes with full text and caret information.");
            TransferText(actionText.Text, new SunTextBox(existingText.Text, existingText.Caret.Value));
        }
        else if (existingText.FoundResult && existingText.Caret is null && existingText.Text is not null)
        {
            logger.LogDebug("Contains text but no caret information, will make assumptions where the caret is positioned.");
            var textBox = onlyTextAssumption.CreateAssumption(existingText);
            TransferText(actionText.Text, textBox);
            // Stores the text from before this insertion, so the next call can compare it with the
            // box's text after the insertion.
            onlyTextAssumption.UpdateAssumption(existingText.Text);
        }
        else
        {
            WriteToDictationBox(actionText.Text);
        }
    }
}
