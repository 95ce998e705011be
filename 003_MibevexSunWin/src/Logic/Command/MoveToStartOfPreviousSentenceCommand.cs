/*
 * Moves the caret to the start of the previous sentence in the foreground window. It hands that
 * window's handle to WordTextIntegration and logs success or failure from the boolean it returns.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToStartOfPreviousSentenceCommand : BaseCommand
    {
        private readonly ILogger<MoveToStartOfPreviousSentenceCommand> logger;

        public MoveToStartOfPreviousSentenceCommand(ILogger<MoveToStartOfPreviousSentenceCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToStartOfPreviousSentenceCommand");

            // The handle is taken when Execute runs, and the parameter is unused. If
            // WordTextIntegration returns false, nothing else is tried, unlike the bold and italic
            // commands, which fall back to a shortcut.
            var windowHandle = WindowUtility.GetForegroundWindow();
            if (WordTextIntegration.TryMoveToStartOfPreviousSentence(windowHandle))
            {
                logger.LogInformation("Successfully executed MoveToStartOfPreviousSentenceCommand using Microsoft.Office.Interop.Word");
            }
            else
            {
                logger.LogInformation("Failed to executed MoveToStartOfPreviousSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
            }
        }
    }
}
