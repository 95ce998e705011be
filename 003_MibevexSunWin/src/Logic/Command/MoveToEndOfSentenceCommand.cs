/*
 * Asks WordTextIntegration to move to the end of the sentence in the foreground window, using the
 * window handle from WindowUtility. The outcome is only logged; there is no other way to move when
 * the call fails.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToEndOfSentenceCommand : BaseCommand
    {
        private readonly ILogger<MoveToEndOfSentenceCommand> logger;

        public MoveToEndOfSentenceCommand(ILogger<MoveToEndOfSentenceCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToEndOfSentenceCommand");

            // A false result means nothing was moved, and only an information entry is written.
            if (WordTextIntegration.TryMoveToEndOfSentence(WindowUtility.GetForegroundWindow()))
            {
                logger.LogInformation("Successfully executed MoveToEndOfSentenceCommand using Microsoft.Office.Interop.Word");
                return;
            }

            logger.LogInformation("Failed to executed MoveToEndOfSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
