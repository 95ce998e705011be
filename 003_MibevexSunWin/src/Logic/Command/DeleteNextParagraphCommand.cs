/*
 * Command that deletes the next paragraph in the foreground window through
 * WordTextIntegration.TryDeleteNextParagraph. Its CanExecute always returns true because it
 * inherits the base method. It only logs the boolean result; a false result has no other path.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeleteNextParagraphCommand : BaseCommand
{
    private readonly ILogger<DeleteNextParagraphCommand> logger;

    public DeleteNextParagraphCommand(ILogger<DeleteNextParagraphCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeleteNextParagraphCommand");
        // The window handle is read when the command runs, so it acts on whatever window has focus
        // at that moment.
        if (WordTextIntegration.TryDeleteNextParagraph(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeleteNextParagraphCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeleteNextParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
