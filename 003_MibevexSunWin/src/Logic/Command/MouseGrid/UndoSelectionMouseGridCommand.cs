/*
 * Command that undoes the selected number on the mouse grid through the controller. It only logs
 * and returns when the mouse grid model is not available.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command.MouseGrid;

public class UndoSelectionMouseGridCommand : BaseCommand
{
    private readonly ILogger<UndoSelectionMouseGridCommand> logger;
    private readonly MouseGridController mouseGrid;
    private readonly RecognizerModelManager recognizerModelManager;

    public UndoSelectionMouseGridCommand(ILogger<UndoSelectionMouseGridCommand> logger, MouseGridController mouseGrid,
        RecognizerModelManager recognizerModelManager)
    {
        this.logger = logger;
        this.mouseGrid = mouseGrid;
        this.recognizerModelManager = recognizerModelManager;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: " + nameof(UndoSelectionMouseGridCommand));
        // Uses the same availability check as ShowMouseGridCommand, so undo is refused whenever
        // opening the grid would be.
        if (!recognizerModelManager.IsMouseGridAvailable)
        {
            logger.LogInformation("The mouse grid model is not available");
            return;
        }

        // Undo goes straight to the controller; live recognition is not touched here.
        mouseGrid.UndoSelectedNumber();
    }
}
