/*
 * Sends every text action to the dictation box, whatever the text box reader found, and reuses the
 * transfer plumbing inherited from its base class.
 */
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging;
using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class DictationBoxTransfer : BaseTransfer
{
    public DictationBoxTransfer(ITextBoxReader textBlockReader, IPrepareTextForInsertion prepareTextForInsertion, IDictationBox dictationBox, ITextTransfer textTransfer, DedicatedApplicationTransfer dedicatedApplicationTransfer, ILogger<DictationBoxTransfer> logger)
        : base(textBlockReader, prepareTextForInsertion, dictationBox, textTransfer, dedicatedApplicationTransfer, logger)
    {
    }

    /// <summary>
    /// existingText is ignored here, so even a fully read text box with a caret gets no direct
    /// insertion.
    /// </summary>
    protected override void ExecuteTextAction(TextBoxResult existingText, ActionText actionText)
    {
        logger.LogInformation("Executes Text Action");

        WriteToDictationBox(actionText.Text);
    }
}
