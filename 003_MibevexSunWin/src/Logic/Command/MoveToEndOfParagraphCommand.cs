/*
 * Asks WordTextIntegration to move to the end of the paragraph in the foreground window, using the
 * window handle from WindowUtility. The outcome is only logged; there is no other way to move when
 * the call fails.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToEndOfParagraphCommand : BaseCommand
    {
        private readonly ILogger<MoveToEndOfParagraphCommand> logger;

        public MoveToEndOfParagraphCommand(ILogger<MoveToEndOfParagraphCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToEndOfParagraphCommand");

            // The call returns false when it cannot act on that window, which leads to the failure
            // log below.
            if (WordTextIntegration.TryMoveToEndofParagraph(WindowUtility.GetForegroundWindow()))
            {
                logger.LogInformation("Successfully executed MoveToEndOfParagraphCommand using Microsoft.Office.Interop.Word");
                return;
            }

            logger.LogInformation("Failed to executed MoveToEndOfParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
