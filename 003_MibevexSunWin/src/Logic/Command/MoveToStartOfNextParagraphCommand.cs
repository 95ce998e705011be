/*
 * Asks WordTextIntegration to move to the start of the next paragraph in the foreground window,
 * using the window handle from WindowUtility. The outcome is only logged; there is no other way to
 * move when the call fails.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToStartOfNextParagraphCommand : BaseCommand
    {
        private readonly ILogger<MoveToStartOfNextParagraphCommand> logger;

        public MoveToStartOfNextParagraphCommand(ILogger<MoveToStartOfNextParagraphCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToStartOfNextParagraphCommand");

            // A false result means nothing was moved, and only an information entry is written.
            if (WordTextIntegration.TryMoveToStartOfNextParagraph(WindowUtility.GetForegroundWindow()))
            {
                logger.LogInformation("Successfully executed MoveToStartOfNextParagraphCommand using Microsoft.Office.Interop.Word");
                return;
            }

            logger.LogInformation("Failed to executed MoveToStartOfNextParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
