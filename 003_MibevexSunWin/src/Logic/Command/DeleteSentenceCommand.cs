/*
 * Command that removes the current sentence in the foreground window via
 * WordTextIntegration.TryDeleteSentence. The inherited CanExecute means it is always enabled. Only
 * the boolean outcome is logged; failure triggers nothing else.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeleteSentenceCommand : BaseCommand
{
    private readonly ILogger<DeleteSentenceCommand> logger;

    public DeleteSentenceCommand(ILogger<DeleteSentenceCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeleteSentenceCommand");
        // The foreground window is looked up on each execution rather than cached.
        if (WordTextIntegration.TryDeleteSentence(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeleteSentenceCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeleteSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
