/*
 * Refreshes the list of available recognizer models when live recognition's State or IsRunning
 * changes, but only when both the live and file recognizers are idle. Refreshes are at most once
 * per ten seconds. A change inside that window is dropped rather than queued, so an idle state
 * reached then triggers nothing until another change arrives later.
 */
using System.ComponentModel;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Get all available models, so it can show that to the end-user.
/// The update are limited to a maximum frequency.
/// </summary>
public class UpdateAvailableModelsWhenRecognizerStops
{
    private readonly LiveRecognition liveRecognition;
    private readonly RecognizeFromFile recognizeFromFile;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly ILogger<UpdateAvailableModelsWhenRecognizerStops> logger;
    private TimeSpan MaxFrequency = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Starting at MinValue means the first qualifying change always passes the frequency check.
    /// </summary>
    private DateTimeOffset lastUpdateTime = DateTimeOffset.MinValue;

    public UpdateAvailableModelsWhenRecognizerStops(LiveRecognition liveRecognition, RecognizeFromFile recognizeFromFile, RecognizerModelManager recognizerModelManager, ILogger<UpdateAvailableModelsWhenRecognizerStops> logger)
    {
        this.liveRecognition = liveRecognition;
        this.recognizeFromFile = recognizeFromFile;
        this.recognizerModelManager = recognizerModelManager;
        this.logger = logger;
        liveRecognition.PropertyChanged += LiveRecognition_PropertyChanged;
    }

    /// <summary>
    /// Both recognizers must be not running, not mid model change for the live one, and in either
    /// Offline or Ready state.
    /// </summary>
    private bool CanUpdateAvailableModels()
    {
        return liveRecognition.IsChangingModel == false &&
            liveRecognition.IsRunning == false &&
            (liveRecognition.State == RecognizerState.Offline || liveRecognition.State == RecognizerState.Ready) &&
            recognizeFromFile.IsRunning == false &&
            (recognizeFromFile.State == RecognizerState.Offline || recognizeFromFile.State == RecognizerState.Ready);
    }

    private void LiveRecognition_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(liveRecognition.State) && e.PropertyName != nameof(liveRecognition.IsRunning))
        {
            return;
        }

        // With an update at t=0 s, a change at t=7 s is skipped, while one at t=11 s goes through.
        if (lastUpdateTime + MaxFrequency > DateTimeOffset.Now)
        {
            return;
        }

        if (CanUpdateAvailableModels())
        {
            // The time is recorded before the task starts, so the ten-second window holds even
            // when the recheck fails or the update throws.
            lastUpdateTime = DateTimeOffset.Now;
            Task.Run(async () =>
            {
                // The recognizer might be stopped while waiting for the thread to run.
                if (CanUpdateAvailableModels())
                {
                    // Exceptions are logged and not rethrown, so the fire-and-forget task always
                    // completes normally.
                    try
                    {
                        logger.LogInformation("Starts updating the available models...");
                        await recognizerModelManager!.UpdateAvailableModels();
                        logger.LogInformation("Succesfully updated the available models");
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to update the available models");
                    }
                }
            });
        }
    }
}
