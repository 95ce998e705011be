/*
 * Keeps the wake up word recognizer running only while it is enabled and the live recognizer is
 * idle (Ready or Offline), and starts live recognition when the wake word is heard. Handlers on
 * user information, live recognition and the wake word recognizer pass start/stop decisions to
 * UpdateWakeUpWordRecognizer. That method waits 500 ms on the thread pool and then reads the
 * current state to choose Start or Stop. An isUpdating flag guarded by lockObject allows only one
 * pending update at a time. A microphone change instead restarts the wake word recognizer
 * directly.
 */
using Mibevex.Sun.Shared;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Makes sure the wake up word recognizer starts or stops as needed by monitoring changes to the 
/// wake up word recognizer and live recognizer status
/// </summary>
public class HandleWakeUpWordEvents
{
    private readonly ILogger<HandleWakeUpWordEvents> logger;
    private readonly Model.UserInformation userInformation;
    private readonly LiveRecognition liveRecognition;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly WakeUpWordRecognizer wakeUpWordRecognizer;
    /// <summary>
    /// Guards the check-and-set of isUpdating so that two handlers firing together cannot both
    /// schedule an update.
    /// </summary>
    private object lockObject = new object();
    /// <summary>
    /// True from the moment an update is scheduled until its delayed task ends. Requests arriving
    /// in that window are dropped; the pending task reads state only after its delay.
    /// </summary>
    private bool isUpdating = false;

    public HandleWakeUpWordEvents(ILogger<HandleWakeUpWordEvents> logger, Model.UserInformation userInformation,
        LiveRecognition liveRecognition, RecognizerModelManager recognizerModelManager,
        WakeUpWordRecognizer wakeUpWordRecognizer)
    {
        this.logger = logger;
        this.userInformation = userInformation;
        this.liveRecognition = liveRecognition;
        this.recognizerModelManager = recognizerModelManager;
        this.wakeUpWordRecognizer = wakeUpWordRecognizer;

        userInformation.PropertyChanged += UserInformation_PropertyChanged;
        liveRecognition.PropertyChanged += LiveRecognition_PropertyChanged;
        wakeUpWordRecognizer.WakeUpWordRecognized += WakeUpWordRecognizer_WakeUpWordRecognized;
        wakeUpWordRecognizer.PropertyChanged += WakeUpWordRecognizer_PropertyChanged;
    }

    private void WakeUpWordRecognizer_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change of IsEnabled is handled here; every other property name returns at once.
        if (e.PropertyName != "IsEnabled")
            return;

        if (wakeUpWordRecognizer.IsEnabled)
        {
            // Only Ready and Offline mean the live recognizer is idle. The wake word recognizer
            // starts only then, so it never competes with live recognition.
            if (liveRecognition.State == RecognizerState.Ready || liveRecognition.State == RecognizerState.Offline)
            {
                logger.LogInformation("Wake Up Word Recognizer have been enabled, starts the wake up word recognizer");
                UpdateWakeUpWordRecognizer();
            }
            else
            {
                logger.LogInformation("Wake Up Word Recognizer have been enabled, but the live recognizer is already running, will not start the wake up word recognizer");
            }
        }
        else
        {
            logger.LogInformation("Wake Up Word Recognizer have been disabled, stops the wake up word recognizer");
            // Disabling schedules an update whatever the live state is; after the delay IsEnabled
            // is false, so the update calls Stop.
            UpdateWakeUpWordRecognizer();
        }

    }

    private void WakeUpWordRecognizer_WakeUpWordRecognized(object? sender, EventArgs e)
    {
        logger.LogInformation("Wake up word recognized, starts the live recognizer");

        // CanStart alone decides whether to start. The branches below only choose a log message
        // for the refusal, checking IsRunning first and then the selected model.
        if (!liveRecognition.CanStart)
        {
            if (liveRecognition.IsRunning)
            {
                logger.LogInformation("Failed to start the live recognizer, it is already running");
            }
            else if (recognizerModelManager.SelectedLiveRecognizerModel == null)
            {
                logger.LogInformation("Failed to start the live recognizer, no model is selected");
            }
            else
            {
                logger.LogInformation("Failed to start the live recognizer, unknown reason");
            }
            return;
        }

        // Run is called with null on the thread pool so this handler returns immediately. Once
        // State leaves Ready and Offline, LiveRecognition_PropertyChanged schedules the stop of
        // the wake word recognizer.
        _ = Task.Run(async () => await liveRecognition.Run(null));
    }

    private void LiveRecognition_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (!wakeUpWordRecognizer.IsEnabled)
            return;

        // While a model change is in progress, State changes are ignored, so the wake word
        // recognizer is neither started nor stopped mid-change.
        if (liveRecognition.IsChangingModel)
            return;

        if (e.PropertyName != "State")
            return;

        // Example: live recognition moves to Ready while the wake word recognizer is stopped, so
        // an update is scheduled that will call Start.
        if (!wakeUpWordRecognizer.IsRunning 
            && (liveRecognition.State == RecognizerState.Ready || liveRecognition.State == RecognizerState.Offline))
        {
            logger.LogInformation("Live recognizer stopped, starts the wake up word recognizer");
            UpdateWakeUpWordRecognizer();
            return;
        }

        // Any State change while the wake word recognizer runs schedules an update. That update
        // calls Stop unless State is back to Ready or Offline after the delay.
        if (wakeUpWordRecognizer.IsRunning)
        {
            logger.LogInformation("Live recognizer started, stops the wake up word recognizer");
            UpdateWakeUpWordRecognizer();
            return;
        }
    }

    private void UserInformation_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (!wakeUpWordRecognizer.IsEnabled)
            return;

        if (!wakeUpWordRecognizer.IsRunning)
            return;

        if (liveRecognition.IsChangingModel)
            return;

        // A restart needs all of the following: enabled, running, no model change, a microphone
        // change, and idle live recognition.
        if (e.PropertyName != nameof(userInformation.SelectedMicrophone))
            return;

        if (liveRecognition.State != RecognizerState.Ready && liveRecognition.State 
            != RecognizerState.Offline)
            return;

        logger.LogInformation("Selected microphone have changed, will restart Wake up word recognizer");
        // Restart is called directly, without the 500 ms delay or the isUpdating flag.
        wakeUpWordRecognizer.Restart();
    }

    private void UpdateWakeUpWordRecognizer()
    {
        // Fast path without the lock; the flag is checked again inside the lock so only one caller
        // sets it.
        if (isUpdating)
            return;

        lock (lockObject)
        {
            if (isUpdating)
                return;

            isUpdating = true;
        }

        _ = Task.Run(async () =>
        {
            try
            {
                // The wait lets bursts of property changes settle. The decision below uses the
                // state at the end of the delay, not the state when the update was requested.
                await Task.Delay(500);

                // Being disabled or mid model change always means Stop, taking priority over the
                // live recognizer's state.
                if (!wakeUpWordRecognizer.IsEnabled || liveRecognition.IsChangingModel)
                {
                    wakeUpWordRecognizer.Stop();
                    return;
                }

                if (liveRecognition.State == RecognizerState.Ready || liveRecognition.State 
                    == RecognizerState.Offline)
                {
                    wakeUpWordRecognizer.Start();
                    return;
                }
                else
                {
                    wakeUpWordRecognizer.Stop();
                    return;
                }
            }
            finally
            {
                // Reset in finally so a throwing Start or Stop cannot leave isUpdating true and
                // block every later update.
                isUpdating = false;
            }
        });
    }

}
