/*
 * Selects the current paragraph in the foreground window by passing its handle to
 * WordTextIntegration. The returned boolean only chooses between a success log and a failure log.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class SelectParagraphCommand : BaseCommand
    {
        private readonly ILogger<SelectParagraphCommand> logger;

        public SelectParagraphCommand(ILogger<SelectParagraphCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: SelectParagraphCommand");

            // The handle is read when Execute runs, and the parameter is unused. If the call
            // returns false, the selection is left unchanged because no fallback is sent.
            var windowHandle = WindowUtility.GetForegroundWindow();
            if (WordTextIntegration.TrySelectParagraph(windowHandle))
            {
                logger.LogInformation("Successfully executed SelectParagraphCommand using Microsoft.Office.Interop.Word");
            }
            else
            {
                logger.LogInformation("Failed to executed SelectParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
            }
        }
    }
}
