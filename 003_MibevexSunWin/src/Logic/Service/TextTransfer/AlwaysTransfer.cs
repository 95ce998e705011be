using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service.TextTransfer
{
    // Transfers text no matter what data we are able to extract from the control, or if it shows any text or not
    public class AlwaysTransfer : BaseTransfer
    {
        // Assumptions used when
        // - We could not find any Text or any Caret information (this implies we have found a PasswordBox)
        // - We could only obtain the Text without Caret position
        private NoInformationAssumption noInformationAssumption = new NoInformationAssumption();
        /// <summary>
        /// Both assumptions carry state from one dictation to the next, so they must be reset
        /// whenever focus moves to another text box, or a guess built for one field would be
        /// applied to the next.
        /// </summary>
        private OnlyTextAssumption onlyTextAssumption = new OnlyTextAssumption();

        public AlwaysTransfer(
            ITextBoxReader textBlockReader,
            IPrepareTextForInsertion prepareTextForInsertion,
            IDictationBox dictationBox,
            ITextTransfer textTransfer,
            DedicatedApplicationTransfer dedicatedApplicationTransfer,
            ILogger<AlwaysTransfer> logger) : base(textBlockReader, prepareTextForInsertion, dictationBox, textTransfer, dedicatedApplicationTransfer, logger)
        {
        }

        protected override void ExecuteTextAction(TextBoxResult existingText, ActionText actionText)
        {
            logger.LogInformation("Executes Text Action - Writes text to keyboard simulator, length: {@length}", actionText.Text?.Length ?? 0);

            // This compares against the reading stored by the previous action of any kind, not
            // only the previous text action.
            var isNewTextBox = IsNewTextBox(existingText);
            if (isNewTextBox)
            {
                noInformationAssumption.Reset();
                onlyTextAssumption.Reset();
            }

            // If we have access to the full textbox information, there are no need to make assumptions
            if (existingText.FoundResult && existingText.Caret != null && existingText.Text != null)
            {
                logger.LogDebug("Writes with full text and caret information.");
                // The caret is already known to be non-null at this point, so the cast cannot
                // fail.
                TransferText(actionText.Text, new SunTextBox(existingText.Text, (int)existingText.Caret));
                return;
            }
            
            // If we have the text, but not the caret, the user may misguide the application, but we will assume that the user has the caret where she wants it
            else if (existingText.FoundResult && existingText.Caret == null && existingText.Text != null)
            {
                logger.LogDebug("Contains text but no caret information, will make assumptions where the caret is positioned.");
                var textBoxWithAssumption = onlyTextAssumption.CreateAssumption(existingText);
                TransferText(actionText.Text, textBoxWithAssumption);
                // The assumption is updated from the text read before the transfer, so the next
                // guess starts from this reading rather than from the field after pasting.
                onlyTextAssumption.UpdateAssumption(existingText.Text);
                return;
            }

            // We do not have any text or any caret position. This indicates a password textbox. We will always transfer the text.
            else 
            {
                logger.LogDebug("Have no text or caret information. Will make assumptions about the text and the caret positioned");
                var textBoxWithAssumption = noInformationAssumption.CreateAssumption();
                var formattedText = TransferText(actionText.Text, textBoxWithAssumption);
                // Nothing can be read back from the field, so the formatted text that was actually
                // sent is the only record of what the field now holds.
                noInformationAssumption.UpdateAssumption(formattedText);
            }
        }
    }
}
