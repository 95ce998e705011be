/*
 * Moves the caret to the start of the previous paragraph in whichever window is in the foreground.
 * It passes that window's handle to WordTextIntegration, and the boolean result only decides which
 * information line is logged.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MoveToStartOfPreviousParagraphCommand : BaseCommand
    {
        private readonly ILogger<MoveToStartOfPreviousParagraphCommand> logger;

        public MoveToStartOfPreviousParagraphCommand(ILogger<MoveToStartOfPreviousParagraphCommand> logger)
        {
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MoveToStartOfPreviousParagraphCommand");

            // The handle is read at execution time, so the target is the window in front when the
            // command fires. Execute ignores its parameter, and a false result leaves the text
            // untouched because no keyboard fallback is sent.
            var windowHandle = WindowUtility.GetForegroundWindow();
            if (WordTextIntegration.TryMoveToStartOfPreviousParagraph(windowHandle))
            {
                logger.LogInformation("Successfully executed MoveToStartOfPreviousParagraphCommand using Microsoft.Office.Interop.Word");
            }
            else
            {
                logger.LogInformation("Failed to executed MoveToStartOfPreviousParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
            }
        }
    }
}
