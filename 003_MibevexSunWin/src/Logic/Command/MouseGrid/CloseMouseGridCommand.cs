/*
 * Command that logs its execution and closes the mouse grid through the shared controller.
 */
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command.MouseGrid;

public class CloseMouseGridCommand : BaseCommand
{
    private readonly ILogger<CloseMouseGridCommand> logger;
    private readonly MouseGridController mouseGrid;

    public CloseMouseGridCommand(ILogger<CloseMouseGridCommand> logger, MouseGridController mouseGrid)
    {
        this.logger = logger;
        this.mouseGrid = mouseGrid;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: " + nameof(CloseMouseGridCommand));
        // The command's parameter is ignored; only the injected controller is used, with true
        // passed to Close.
        mouseGrid.Close(true);
    }
}
