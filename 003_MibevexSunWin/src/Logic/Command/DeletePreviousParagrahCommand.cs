/*
 * Command that deletes the previous paragraph in the foreground window using
 * WordTextIntegration.TryDeletePreviousParagraph. Because CanExecute is not overridden, it is
 * always enabled. The boolean result is only logged, and a failure leaves the text as it was.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeletePreviousParagrahCommand : BaseCommand
{
    private readonly ILogger<DeletePreviousParagrahCommand> logger;

    public DeletePreviousParagrahCommand(ILogger<DeletePreviousParagrahCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeletePreviousParagrahCommand");
        // The window with focus when Execute runs is the one acted on.
        if (WordTextIntegration.TryDeletePreviousParagraph(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeletePreviousParagrahCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeletePreviousParagrahCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
