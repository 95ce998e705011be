/*
 * Command that optionally selects a grid number and then clicks with the configured click type
 * through the mouse grid controller.
 */
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command.MouseGrid;

public class ClickOnMouseGridCommand : BaseCommand
{
    private readonly ILogger<ClickOnMouseGridCommand> logger;
    private readonly MouseGridController mouseGrid;

    public int? Number { get; set; }
    public MouseGridController.ClickType Click { get; set; }

    public ClickOnMouseGridCommand(ILogger<ClickOnMouseGridCommand> logger, MouseGridController mouseGrid)
    {
        this.logger = logger;
        this.mouseGrid = mouseGrid;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation($"Executes command: {nameof(ClickOnMouseGridCommand)} - Number: {Number}, Click: {Click}");

        // A null Number clicks without changing the selection; when set, the selection always
        // happens before the click.
        if (Number != null)
            mouseGrid.SelectNumber(Number.Value);
        mouseGrid.ExecuteClick(Click);
    }
}
