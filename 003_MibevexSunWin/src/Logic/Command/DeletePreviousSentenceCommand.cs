/*
 * Command that deletes the previous sentence in the foreground window through
 * WordTextIntegration.TryDeletePreviousSentence. It relies on the base CanExecute, so it is always
 * enabled. It logs whether the call succeeded and does nothing more when it fails.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeletePreviousSentenceCommand : BaseCommand
{
    private readonly ILogger<DeletePreviousSentenceCommand> logger;

    public DeletePreviousSentenceCommand(ILogger<DeletePreviousSentenceCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeletePreviousSentenceCommand");
        // The handle comes from the window that has focus at the moment of execution.
        if (WordTextIntegration.TryDeletePreviousSentence(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeletePreviousSentenceCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeletePreviousSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
