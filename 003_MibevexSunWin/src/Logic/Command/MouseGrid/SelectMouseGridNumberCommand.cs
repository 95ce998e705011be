/*
 * Command that logs and then selects the number held in its Number property on the mouse grid
 * controller.
 */
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command.MouseGrid;

public class SelectMouseGridNumberCommand : BaseCommand
{
    private readonly ILogger<SelectMouseGridNumberCommand> logger;
    private readonly MouseGridController mouseGrid;

    /// <summary>
    /// Defaults to 1 when Number is never set; no range check happens in this class.
    /// </summary>
    public int Number { get; set; } = 1;

    public SelectMouseGridNumberCommand(ILogger<SelectMouseGridNumberCommand> logger, MouseGridController mouseGrid)
    {
        this.logger = logger;
        this.mouseGrid = mouseGrid;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation($"Executes command: {nameof(SelectMouseGridNumberCommand)} - Number: {Number}");

        mouseGrid.SelectNumber(Number);
    }
}
