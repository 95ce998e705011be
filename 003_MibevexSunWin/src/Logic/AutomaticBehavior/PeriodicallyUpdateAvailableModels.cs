/*
 * Starts an endless background loop from the constructor. After each wait of TimeBetweenUpdates,
 * the loop refreshes the available models unless live or file recognition is busy. A skipped or
 * failed round simply waits again, so the loop never ends on its own.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Periodically updates the list of available models on the server
/// </summary>
public class PeriodicallyUpdateAvailableModels
{
    private readonly LiveRecognition liveRecognition;
    private readonly RecognizeFromFile recognizeFromFile;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly ILogger<PeriodicallyUpdateAvailableModels> logger;

    /// <summary>
    /// Drawn once per instance. NextDouble lies in [0,1), so 0.5 gives 4 + 2 = 6 minutes. The field
    /// is read on every round.
    /// </summary>
    public TimeSpan TimeBetweenUpdates = TimeSpan.FromMinutes(4 + (Random.Shared.NextDouble() * 4)); // 4-8 minutes

    public PeriodicallyUpdateAvailableModels(LiveRecognition liveRecognition, 
        RecognizeFromFile recognizeFromFile,
        RecognizerModelManager recognizerModelManager, ILogger<PeriodicallyUpdateAvailableModels> logger)
    {
        this.liveRecognition = liveRecognition;
        this.recognizeFromFile = recognizeFromFile;
        this.recognizerModelManager = recognizerModelManager;
        this.logger = logger;


        _ = Task.Run(RunPeriodicallyUpdate);
    }

    private async Task RunPeriodicallyUpdate()
    {
        while (true)
        {
            var time = DateTimeOffset.Now + TimeBetweenUpdates;
            logger.LogInformation(
                "Next automatic update of available models is scheduled to occur at: {@expectedUpdateTime}", time);

            await Task.Delay(TimeBetweenUpdates);

            logger.LogInformation("Starts updating the available models...");

            // Both recognizers must be idle: not running, live not changing model, and each in
            // Offline or Ready. Otherwise the round is skipped and a full interval follows.
            if (liveRecognition.IsChangingModel || liveRecognition.IsRunning
                || (liveRecognition.State != RecognizerState.Offline
                && liveRecognition.State != RecognizerState.Ready)
                || recognizeFromFile.IsRunning
                || (recognizeFromFile.State != RecognizerState.Offline
                && recognizeFromFile.State != RecognizerState.Ready))
            {
                logger.LogInformation("The recognizer is in use, will not update the available models");
                continue;
            }

            try
            {
                await recognizerModelManager.UpdateAvailableModels();
                logger.LogInformation("Succesfully updated the available models");
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so one failed update does not end the loop.
                logger.LogError(e, "Failed to update the available models");
            }
        }

    }
}
