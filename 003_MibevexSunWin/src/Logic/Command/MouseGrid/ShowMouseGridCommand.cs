/*
 * Opens the mouse grid after switching live recognition to the mouse grid speech commands and
 * recognizer. This happens only when the model manager reports the mouse grid model as available.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command.MouseGrid;

public class ShowMouseGridCommand : BaseCommand
{
    private readonly ILogger<ShowMouseGridCommand> logger;
    private readonly MouseGridController mouseGrid;
    private readonly LiveRecognition liveRecognition;
    private readonly RecognizerModelManager recognizerModelManager;

    public ShowMouseGridCommand(ILogger<ShowMouseGridCommand> logger, MouseGridController mouseGrid,
        LiveRecognition liveRecognition, RecognizerModelManager recognizerModelManager)
    {
        this.logger = logger;
        this.mouseGrid = mouseGrid;
        this.liveRecognition = liveRecognition;
        this.recognizerModelManager = recognizerModelManager;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: " + nameof(ShowMouseGridCommand));

        // Without the model nothing changes: active commands, recognizer and grid all stay as they
        // were.
        if (!recognizerModelManager.IsMouseGridAvailable)
        {
            logger.LogInformation("The mouse grid model is not available, will not start mouse grid");
            return;
        }

        var mouseGridRecognizer = recognizerModelManager.CreateMouseGridRecognitionService();
        // Active commands are set before the recognizer change is queued.
        liveRecognition.ActiveSpeechCommands = LiveRecognitionSpeechCommands.MouseGrid;
        // The recognizer change runs in the background, so the grid opens without waiting for it
        // to finish.
        TaskUtil.RunInBackground(() => liveRecognition.ChangeRecognizer(mouseGridRecognizer));

        mouseGrid.Open();
    }
}
