/*
 * Asks WordTextIntegration to move to the start of the next sentence in the foreground window,
 * using the window handle from WindowUtility. The outcome is only logged; there is no other way to
 * move when the call fails.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToStartOfNextSentenceCommand : BaseCommand
    {
        private readonly ILogger<MoveToStartOfNextSentenceCommand> logger;

        public MoveToStartOfNextSentenceCommand(ILogger<MoveToStartOfNextSentenceCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToStartOfNextSentenceCommand");

            // A false result means nothing was moved, and only an information entry is written.
            if (WordTextIntegration.TryMoveToStartOfNextSentence(WindowUtility.GetForegroundWindow()))
            {
                logger.LogInformation("Successfully executed MoveToStartOfNextSentenceCommand using Microsoft.Office.Interop.Word");
                return;
            }

            logger.LogInformation("Failed to executed MoveToStartOfNextSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
