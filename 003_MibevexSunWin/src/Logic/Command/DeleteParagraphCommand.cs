/*
 * Command that removes the current paragraph in the foreground window via
 * WordTextIntegration.TryDeleteParagraph. It is always enabled through BaseCommand's CanExecute.
 * The outcome is only written to the log; a false return has no fallback.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeleteParagraphCommand : BaseCommand
{
    private readonly ILogger<DeleteParagraphCommand> logger;

    public DeleteParagraphCommand(ILogger<DeleteParagraphCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeleteParagraphCommand");
        // WindowUtility.GetForegroundWindow is called anew on each run, so the target follows the
        // focus.
        if (WordTextIntegration.TryDeleteParagraph(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeleteParagraphCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeleteParagraphCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
