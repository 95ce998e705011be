/*
 * Command that deletes the next sentence in the foreground window with
 * WordTextIntegration.TryDeleteNextSentence. The inherited CanExecute means it is always enabled.
 * Success and failure are only logged, and nothing else runs on failure.
 */
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class DeleteNextSentenceCommand : BaseCommand
{
    private readonly ILogger<DeleteNextSentenceCommand> logger;

    public DeleteNextSentenceCommand(ILogger<DeleteNextSentenceCommand> logger)
    {
        this.logger = logger;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: DeleteNextSentenceCommand");
        // The foreground handle is taken at run time, not when the command is created.
        if (WordTextIntegration.TryDeleteNextSentence(WindowUtility.GetForegroundWindow()))
        {
            logger.LogInformation("Successfully executed DeleteNextSentenceCommand using Microsoft.Office.Interop.Word");
        }
        else
        {
            logger.LogInformation("Failed to executed DeleteNextSentenceCommand using Microsoft.Office.Interop.Word, no backup provided");
        }
    }
}
