/*
 * Listens on the selected microphone with a wake-up-word recognizer in the background and raises
 * WakeUpWordRecognized when a final transcript equals the constant word. The public Start launches
 * one background loop, guarded by IsRunning under a lock. That loop runs recognition sessions back
 * to back, with a 2.5 s pause between them, until IsEnabled is false or a stop is requested. Stop
 * and Restart both force-stop the current session: Stop also sets the flag that ends the loop,
 * while Restart lets the loop begin a new session after the pause. The constructor starts
 * listening immediately when the stored setting enables it.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Service;

public class WakeUpWordRecognizer : BaseNotifyPropertyChanged, IDisposable
{
    private const string WakeUpWord = "start_aflytning";
    private readonly LocalRecognizerSettings localRecognizerSettings;
    private readonly LiveRecognition liveRecognition;
    private readonly ILogger<WakeUpWordRecognizer> logger;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly UserInformation userInformation;
    private IRecognizer? currentRecognizer;
    private bool stopRequested;

    private bool _IsRunning;

    public bool IsRunning
    {
        get => _IsRunning;
        set => SetField(ref _IsRunning, value);
    }

    private bool _IsEnabled = true;

    /// <summary>
    /// Setting this neither starts nor stops listening. Start reads it, and the loop checks it
    /// between sessions.
    /// </summary>
    public bool IsEnabled
    {
        get => _IsEnabled;
        set => SetField(ref _IsEnabled, value);
    }

    public event EventHandler? WakeUpWordRecognized;
    private object lockObj = new object();

    public WakeUpWordRecognizer(LocalRecognizerSettings localRecognizerSettings,
        LiveRecognition liveRecognition,
        ILogger<WakeUpWordRecognizer> logger,
        RecognizerModelManager recognizerModelManager,
        StoredUserSettings storedUserSettings,
        UserInformation userInformation)
    {
        this.localRecognizerSettings = localRecognizerSettings;
        this.liveRecognition = liveRecognition;
        this.logger = logger;
        this.recognizerModelManager = recognizerModelManager;
        this.userInformation = userInformation;
        this.IsEnabled = storedUserSettings.EnableWakeUpWord;
        Start();
    }

    public void Start()
    {
        if (IsEnabled == false)
            return;
        
        // Waits for a loop that is still shutting down after Stop, so that the IsRunning check
        // below does not turn the new start away.
        while (stopRequested && IsRunning)
            System.Threading.Thread.Sleep(100);

        lock (lockObj)
        {
            if (IsRunning)
                return;
            stopRequested = false;
            IsRunning = true;
        }
        Task.Run(async () =>
        {
            try
            {
                // The private Start returns early when no model or microphone is available, so the
                // loop then retries every 2.5 s.
                while (IsEnabled && !stopRequested)
                {
                    await Start(CancellationToken.None);                       // Vil countinue (og prøve evt genstarte) det til der bliver nulstillet
                    await Task.Delay(2_500);
                }
            }
            catch (TaskCanceledException)
            {
                //Do nothing
            }
            catch (OperationCanceledException)
            {
                //Do nothing
            }
            finally
            {
                // Cleared however the loop ends, so a later Start can launch a new loop.
                IsRunning = false;
            }
        });
    }

    public void Stop()
    {
        stopRequested = true;
        Task.Run(() =>
        {
            // The returned task is not awaited. The loop exits once the session ends and it sees
            // stopRequested.
            currentRecognizer?.ForceStopAsync(CancellationToken.None);
        });
    }

    public void Restart()
    {
        Task.Run(() =>
        {
            currentRecognizer?.ForceStopAsync(CancellationToken.None);
        });
    }

    public void Dispose()
    {
        // Sets the flag so the loop starts no new session, and disposes the recognizer of the
        // session currently running, if there is one.
        stopRequested = true;
        currentRecognizer?.Dispose();
    }

    private async Task Start(CancellationToken cancellationToken)
    {
        if (recognizerModelManager.IsWakeUpWordAvailable == false)
        {
            return;
        }

        logger.LogInformation($"Starts wake up word recognizer: {localRecognizerSettings.WakeupModel}");
        IMicrophone? microphone = null;
        try
        {
            // A device count of zero means there is no audio input at all, even when a selection
            // is stored.
            if (userInformation.SelectedMicrophone == null || AudioInputs.DeviceCount() == 0)
            {
                logger.LogWarning($"Cannot start the wake up word recognizer, no microphone connected");
                return;
            }

            microphone = new Microphone(
                Constants.DefaultMicrophoneSettings,
                userInformation.SelectedMicrophone.InputDeviceNumber
            );
        }
        catch (Exception e)
        {
            logger.LogWarning(e, $"Failed to start wake up word recognizer, could not create the microphone");
            return;
        }

        IRecognizer? recognizer;
        try
        {
            recognizer = recognizerModelManager.CreateWakeUpWordRecognitionService();
        }
        catch (Exception e)
        {
            logger.LogWarning(e, $"Failed to create a wake up word recognizer");
            // The microphone was created before the recognizer, so it is disposed here when
            // creating the recognizer fails.
            microphone?.Dispose();
            return;
        }

        try
        {
            recognizer.OnRecognition += Recognizer_OnRecognition;
            // Kept so that Stop, Restart and Dispose can reach the running session; it is cleared
            // in the finally block.
            currentRecognizer = recognizer;
            await recognizer.RunAsync(microphone, userInformation.SelectedMicrophone.FriendlyName, cancellationToken);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, $"Wake up word recognizer have been stopped");
        }
        finally
        {
            logger.LogInformation("Wake up word recognizer have been stopped");

            if (recognizer != null)
            {
                recognizer.OnRecognition -= Recognizer_OnRecognition;
                recognizer.Dispose();
            }
            microphone?.Dispose();
            currentRecognizer = null;
        }
    }

    private void Recognizer_OnRecognition(object? sender, RecognitionResult e)
    {
        // Partial and empty results are ignored. Only the top hypothesis is compared, and it must
        // equal WakeUpWord exactly.
        if (e.Result.Final == false || e.Result.Hypotheses.Count <= 0)
        {
            return;
        }

        logger.LogInformation("Wake up word recognized: {@Transcript}", e.Result.Hypotheses[0].Transcript);
        Hypothesis hypothesis = e.Result.Hypotheses.First();
        if (string.IsNullOrEmpty(hypothesis.Transcript))
        {
            return;
        }
        else if (hypothesis.Transcript == WakeUpWord)
        {
            // Handlers run on the thread pool, so they do not block the recognizer's callback.
            Task.Run(() =>
            {
                WakeUpWordRecognized?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
