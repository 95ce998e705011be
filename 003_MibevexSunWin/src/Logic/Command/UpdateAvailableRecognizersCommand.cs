/*
 * Command that refreshes the available recognizer models on the thread pool and disables itself
 * meanwhile through isExecuting and CanExecuteChanged. Every property change of the model manager
 * also raises CanExecuteChanged.
 */
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Command;

public class UpdateAvailableRecognizersCommand : BaseCommand
{
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly ILogger<UpdateAvailableRecognizersCommand> logger;
    /// <summary>
    /// Set before the work starts and cleared after it ends; CanExecute returns its negation.
    /// </summary>
    private bool isExecuting = false;

    public UpdateAvailableRecognizersCommand(RecognizerModelManager recognizerModelManager,
        ILogger<UpdateAvailableRecognizersCommand> logger)
    {
        this.recognizerModelManager = recognizerModelManager;
        this.logger = logger;

        this.recognizerModelManager.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
    }

    public override bool CanExecute(object parameter)
    {
        return !isExecuting;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executing command: " + nameof(UpdateAvailableRecognizersCommand));

        isExecuting = true;
        // Raised right after the flag is set, so bound controls disable before the background work
        // begins.
        InvokeCanExecuteChangedEvent();

        var stopwatch = new Stopwatch();
        stopwatch.Start();

        // Runs off the calling thread. If UpdateAvailableModels throws, the error is logged and
        // the command is enabled again.
        Task.Run(async () =>
        {
            try
            {
                await recognizerModelManager.UpdateAvailableModels();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Updating available recognizer models failed");
            }

            stopwatch.Stop();
            // Keeps the command disabled for at least 250 ms. An update taking 100 ms waits 150
            // more; one taking 400 ms waits 0 because of Math.Max.
            await Task.Delay((int)Math.Max(0, 250 - stopwatch.ElapsedMilliseconds));

            isExecuting = false;
            InvokeCanExecuteChangedEvent();
        });
    }
}
