/*
 * Selects the current sentence in the foreground window through WordTextIntegration, using that
 * window's handle. Success or failure is only logged.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class SelectSentenceCommand : BaseCommand
    {
        private readonly ILogger<SelectSentenceCommand> logger;

        public SelectSentenceCommand(ILogger<SelectSentenceCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: SelectSentenceCommand");

            // The foreground window is resolved on each execution, and the parameter is ignored. A
            // false result means nothing is selected, since no keyboard shortcut is tried.
            var windowHandle = WindowUtility.GetForegroundWindow();
            if (WordTextIntegration.TrySelectSentence(windowHandle))
            {
                logger.LogInformation("Successfully executed SelectSentenceCommand using Microsoft.Office.Interop.Word");
            }
            else
            {
                logger.LogInformation("Failed to executed SelectSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
            }
        }
    }
}
