/*
 * Moves the caret to the start of the current sentence in the foreground window. It passes that
 * window's handle to WordTextIntegration, and the returned boolean only selects the log line.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToStartOfSentenceCommand : BaseCommand
    {
        private readonly ILogger<MoveToStartOfSentenceCommand> logger;

        public MoveToStartOfSentenceCommand(ILogger<MoveToStartOfSentenceCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToStartOfSentenceCommand");

            // The foreground window is looked up on every execution, and the parameter is ignored.
            // A false result means the caret stays where it was, since no keyboard shortcut is
            // sent as a backup.
            var windowHandle = WindowUtility.GetForegroundWindow();
            if (WordTextIntegration.TryMoveToStartOfSentence(windowHandle))
            {
                logger.LogInformation("Successfully executed MoveToStartOfSentenceCommand using Microsoft.Office.Interop.Word");
            }
            else
            {
                logger.LogInformation("Failed to executed MoveToStartOfSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
            }
        }
    }
}
