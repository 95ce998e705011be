using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using PIA.SpMikeCtrl;
using System;
using System.Linq;
using System.Windows.Media.TextFormatting;

namespace Mibevex.SunWin.Logic.Service
{
    public class PhilipsSpeechMikeHotKeyListener : BaseNotifyPropertyChanged, IDisposable
    {
        private readonly LiveRecognition liveRecognition;
        private readonly ILogger<PhilipsSpeechMikeHotKeyListener> logger;
        private readonly UserInformation userInformation;
        private SpeechMikeControl _SpMikeCtrl;

        /// <summary>
        /// Used to marshal display state updates back to the thread that created the COM control.
        /// </summary>
        private readonly System.Threading.SynchronizationContext controlContext;

        private volatile bool isDisposed;

        /// <summary>
        /// Display states of the Philips devices: running and stopped for the record LED.
        /// </summary>
        private const spmDisplayState RecognizerRunningDisplayState = spmDisplayState.spmDISPLAY_RSSIDOTS1;
        private const spmDisplayState RecognizerStoppedDisplayState = spmDisplayState.spmDISPLAY_ALLOFF;

        public event EventHandler? OnToggleMicrophone;

        private Exception? _PhilipsSpeechMikeInitializationException;


        public Exception? PhilipsSpeechMikeInitializationException
        {
            get { return _PhilipsSpeechMikeInitializationException; }
            set { SetField(ref _PhilipsSpeechMikeInitializationException, value); }
        }

        public PhilipsSpeechMikeHotKeyListener(LiveRecognition liveRecognition, ILogger<PhilipsSpeechMikeHotKeyListener> logger, UserInformation userInformation)
        {
            this.liveRecognition = liveRecognition;
            this.logger = logger;
            this.userInformation = userInformation;
            // The container builds this on Startup's background thread, so the control is created
            // on the UI thread's dispatcher, and the record LED is set back on it.
            this.controlContext = new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher);

            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    _SpMikeCtrl = new SpeechMikeControl();
                    _SpMikeCtrl.Initialize();
                    _SpMikeCtrl.SPMEventButton += _SpMikeCtrl_SPMEventButton;
                    _SpMikeCtrl.SPMEventDeviceConnected += _SpMikeCtrl_SPMEventDeviceConnected;

                    this.userInformation.PropertyChanged += this.UserInformation_PropertyChanged;
                    this.liveRecognition.PropertyChanged += this.LiveRecognition_PropertyChanged;
                    ToggleSpeechMikeActivation();
                });
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Could not initialize the Philips SpeechMike control");
                PhilipsSpeechMikeInitializationException = ex;
            }
        }
        


        private void UserInformation_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserInformation.EnablePhilipsSpeechMike))
            {
                ToggleSpeechMikeActivation();
            }
        }

        private void LiveRecognition_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Keep the record LED in sync with the dictation state. The control is created on the
            // UI thread, hence we post to its synchronization context.
            if (e.PropertyName == nameof(LiveRecognition.IsRunning))
            {
                this.QueueRecordLedUpdate();
            }
        }

        private bool isActivated;

        /// <summary>
        /// Sets the activation state of the spMikeCtrl
        /// </summary>
        private void ToggleSpeechMikeActivation()
        {
            // The activation flag keeps Activate and Deactivate from being called twice when the
            // setting changes without a real transition.
            if(userInformation.EnablePhilipsSpeechMike && !isActivated
                    )
            {
                _SpMikeCtrl.Activate();
                isActivated = true;
                this.QueueRecordLedUpdate();
            }
            else if(!userInformation.EnablePhilipsSpeechMike && isActivated) 
            {
                _SpMikeCtrl.Deactivate();
                isActivated = false;
                this.QueueRecordLedUpdate();
            }
        }

        private void _SpMikeCtrl_SPMEventDeviceConnected(int lDeviceID)
        {
            this.logger.LogInformation($"Philips device {lDeviceID} connected");
            this.QueueRecordLedUpdate();
        }

        private void _SpMikeCtrl_SPMEventButton(int lDeviceID, spmControlDeviceEvent EventId)
        {
            this.logger.LogDebug($"Recieved event {EventId} from device {lDeviceID}");
            if (!userInformation.EnablePhilipsSpeechMike)
                this.logger.LogInformation($"Recieved event {EventId} from device {lDeviceID} - Philips SpeechMike is disabled in SunWin, will ignore the event");
            else
            {
                /// If PushToTalk is enabled we need to handle two scenarios:
                ///     1. If the microphone is active, then the event must be key down that paused dictation
                ///     2. if the microphone is inactive, then the event must be key up that restarts dictation
                /// If PushToTalk is not enabled, we don't necessary need to handle the key down event, but we do
                bool toggleMikeroPhone = false;
                // In push-to-talk, pressing the button while dictating and releasing it while
                // stopped both toggle, so dictation runs only while the button is up.
                if(userInformation.EnableDictaphonePushToTalk)
                {
                    if (this.liveRecognition.IsRunning && EventId == spmControlDeviceEvent.spmCDE_BTN1_DOWN)
                    {
                        toggleMikeroPhone = true;
                    }
                    else if (!this.liveRecognition.IsRunning && EventId == spmControlDeviceEvent.spmCDE_BTN1_UP)
                    {
                        toggleMikeroPhone = true;
                    }
                }
                else if (EventId == spmControlDeviceEvent.spmCDE_BTN1_DOWN)
                {
                    toggleMikeroPhone = true;
                }

                if(toggleMikeroPhone)
                {
                    this.logger.LogInformation($"Recieved event {EventId} from device {lDeviceID} - Toggles the microphone");
                    OnToggleMicrophone?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // An event that does not toggle still refreshes the LED, so the device display
                    // is set back to the current dictation state.
                    this.QueueRecordLedUpdate();
                }
            }
        }

        /// <summary>
        /// Queues an update of the record LED on the thread that created the COM control.
        /// </summary>
        private void QueueRecordLedUpdate()
        {
            if (this.controlContext != null)
            {
                // Post runs asynchronously, so by the time the update runs the object may be
                // disposed; UpdateRecordLed checks for that.
                this.controlContext.Post(_ => this.UpdateRecordLed(), null);
            }
            else
            {
                this.UpdateRecordLed();
            }
        }

        /// <summary>
        /// Sets the record LED according to the dictation state. Must run on the thread that
        /// created the COM control.
        /// </summary>
        private void UpdateRecordLed()
        {
            if (this.isDisposed)
            {
                return;
            }

            // The LED is lit only when the control is activated, the setting is on and dictation
            // is running.
            bool isOn = this.isActivated && this.userInformation.EnablePhilipsSpeechMike && this.liveRecognition.IsRunning;
            this.SetRecordLed(isOn);
        }

        /// <summary>
        /// Sets the display state of the display on the Philips devices. This also shows the user
        /// whether the microphone is active or inactive during dictation.
        /// </summary>
        private void SetRecordLed(bool on)
        {
            try
            {
                // Device ID 0 is passed for every update; a failure is only logged so that a
                // missing device does not break dictation.
                _SpMikeCtrl.DisplayState(0, on ? RecognizerRunningDisplayState : RecognizerStoppedDisplayState);
                this.logger.LogDebug($"Set the record LED of the Philips devices {(on ? "on" : "off")}");
            }
            catch (Exception ex)
            {
                this.logger.LogInformation($"Could not set the record LED of the Philips devices {(on ? "on" : "off")}: {ex.Message}");
            }
        }

        public void Dispose()
        {
            // Set first so that LED updates already posted do nothing once disposal has started.
            this.isDisposed = true;
            // When initialization failed, the handlers were not attached and the control cannot be
            // used, so unsubscribing and deinitializing are skipped.
            if (this.PhilipsSpeechMikeInitializationException == null)
            {
                this.userInformation.PropertyChanged -= this.UserInformation_PropertyChanged;
                this.liveRecognition.PropertyChanged -= this.LiveRecognition_PropertyChanged;
                this.SetRecordLed(false);
            }
            if (this.isActivated)
            {
                _SpMikeCtrl.Deactivate();
            }
            if (this.PhilipsSpeechMikeInitializationException == null)
            {
                _SpMikeCtrl.Deinitialize();
            }
        }
    }
}
