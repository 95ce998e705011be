/*
 * Bridges a Grundig dictaphone, reached through the AdapterServer COM component, to live
 * recognition: button events can raise OnToggleMicrophone, and the device's red LED mirrors
 * LiveRecognition.IsRunning. Changes of UserInformation.EnableGrundig start or tear down the COM
 * connection on a pool task. Activation registers the server, subscribes to its events, opens the
 * device, registers this process and then reads the device layout and HID control. While no device
 * can be opened, a timer retries every 15 seconds, and hardware-change events reopen or refresh
 * the device. COM work runs under syncRoot, isDisposed stops later work, and Dispose waits a
 * bounded time for deactivation.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Uses the AdapterServer COM component for Grundig dictaphone devices: device button events
/// toggle the microphone, and the red recording LED follows the live recognition through the
/// HID control of the device.
/// </summary>
public partial class GrundigHotKeyListener : BaseNotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Raised from AdapterControl_MicStatEx on whatever thread delivers the COM event, and only
    /// when the button interpreter says the event should toggle.
    /// </summary>
    public event EventHandler? OnToggleMicrophone;

    /// <summary>
    /// Both the first delay and the period of the timer that keeps calling OpenDevice while no
    /// device is open.
    /// </summary>
    private static readonly TimeSpan OpenRetryInterval = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Upper bound that Dispose waits for deactivation before returning anyway.
    /// </summary>
    private static readonly TimeSpan DisposeTimeout = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Passed to the registration when the bundled server is stopped during deactivation.
    /// </summary>
    private static readonly TimeSpan StopServerGracePeriod = TimeSpan.FromSeconds(1);

    /// <summary>
    /// The standard COM HRESULT for class not registered; Activate treats it as the AdapterServer
    /// being absent, not as an initialization error.
    /// </summary>
    private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

    private readonly LiveRecognition liveRecognition;
    private readonly ILogger<GrundigHotKeyListener> logger;
    private readonly UserInformation userInformation;
    private readonly GrundigAdapterServerRegistration registration;
    /// <summary>
    /// Serializes activation, deactivation, device opening, LED updates and hardware-change
    /// handling, which run on pool tasks and timer threads.
    /// </summary>
    private readonly object syncRoot = new();
    private readonly int processId = Environment.ProcessId;
    /// <summary>
    /// Guarded by locking on the interpreter itself, not syncRoot, so button events do not wait
    /// behind COM calls that hold syncRoot.
    /// </summary>
    private readonly GrundigButtonInterpreter buttonInterpreter = new();

    private AdapterControlManager? adapterControlManager;
    private AdapterControl? adapterControl;
    /// <summary>
    /// Non-null only when the device's inner interface implements IGrundigHidMic3; while it is
    /// null, LED writes are skipped.
    /// </summary>
    private IGrundigHidMic3? hidMic;
    /// <summary>
    /// Keeps RegisterApp to a single call per activation; Deactivate resets it.
    /// </summary>
    private bool isAppRegistered;
    private Timer? openRetryTimer;
    /// <summary>
    /// Volatile because Dispose writes it outside syncRoot.
    /// </summary>
    private volatile bool isDisposed;
    /// <summary>
    /// Volatile because the MicStatEx handler reads it without holding syncRoot.
    /// </summary>
    private volatile GrundigDeviceLayout deviceLayout;

    /// <summary>
    /// Holds the exception of the last failed activation; a successful activation clears it.
    /// </summary>
    public Exception? GrundigInitializationException
    {
        get => _GrundigInitializationException;
        set => SetField(ref _GrundigInitializationException, value);
    }
    private Exception? _GrundigInitializationException;

    // Backs the user-facing Grundig warning.
    public bool IsGrundigAdapterServerInstalled
    {
        get => _IsGrundigAdapterServerInstalled;
        set => SetField(ref _IsGrundigAdapterServerInstalled, value);
    }
    /// <summary>
    /// Starts true, so the warning stays hidden until an activation attempt finds no server.
    /// </summary>
    private bool _IsGrundigAdapterServerInstalled = true;

    /// <summary>
    /// Uses a registration for the default server directory.
    /// </summary>
    public GrundigHotKeyListener(LiveRecognition liveRecognition, ILogger<GrundigHotKeyListener> logger, UserInformation userInformation)
        : this(liveRecognition, logger, userInformation, new GrundigAdapterServerRegistration(GrundigAdapterServerRegistration.DefaultServerDirectory, logger)) { }

    public GrundigHotKeyListener(LiveRecognition liveRecognition, ILogger<GrundigHotKeyListener> logger, UserInformation userInformation, GrundigAdapterServerRegistration registration)
    {
        this.liveRecognition = liveRecognition;
        this.logger = logger;
        this.userInformation = userInformation;
        this.registration = registration;

        this.userInformation.PropertyChanged += UserInformation_PropertyChanged;
        this.liveRecognition.PropertyChanged += LiveRecognition_PropertyChanged;

        // If EnableGrundig is already set, activation starts here; it runs on the pool, so the
        // constructor returns before it finishes.
        ToggleGrundigActivation();
    }

    private void LiveRecognition_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(LiveRecognition.IsRunning))
        {
            // Keeps the LED in step with recognition starting and stopping.
            QueueRecordLedUpdate();
        }
    }

    private void UserInformation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UserInformation.EnableGrundig))
        {
            ToggleGrundigActivation();
        }
    }

    // The COM calls below may block for a while (opening the device), this must not run on
    // the UI thread; after Dispose no activation is attempted anymore.
    private void ToggleGrundigActivation() => Task.Run(() =>
    {
        // Makes the check-then-act atomic: two quick EnableGrundig changes queue two tasks, and
        // the second one sees the first one's result, so it neither activates twice nor tears down
        // a half-built connection.
        lock (syncRoot)
        {
            if (isDisposed) return;

            // A null adapterControlManager serves as the "not active" marker.
            if (userInformation.EnableGrundig && adapterControlManager == null)
            {
                Activate();
            }
            else if (!userInformation.EnableGrundig && adapterControlManager != null)
            {
                TryDeactivate();
            }
        }
    });

    /// <summary>
    /// Makes sure an AdapterServer is registered, takes its adapter control, listens to its events
    /// and opens the device. Runs under syncRoot.
    /// </summary>
    private void Activate()
    {
        try
        {
            // None only sets the warning flag; activation still proceeds, and a
            // class-not-registered failure below is handled by the first catch.
            var source = registration.EnsureRegistered();
            IsGrundigAdapterServerInstalled = source != GrundigAdapterServerSource.None;

            adapterControlManager = new AdapterControlManager();
            adapterControl = adapterControlManager.GetAdapterControl();
            // These handlers are detached in Deactivate before the COM objects are released.
            adapterControl.MicStatEx += AdapterControl_MicStatEx;
            adapterControl.MicStatHW += AdapterControl_MicStatHW;

            // The bundled server was started by creating the objects above.
            if (source == GrundigAdapterServerSource.Bundled)
            {
                TryAddBundledServerToJob();
            }

            GrundigInitializationException = null;
            logger.LogInformation($"Activated the Grundig AdapterServer ({source})");
            // A device that cannot be opened does not throw here; it starts the retry timer
            // instead. Failures of RegisterApp or of the device queries propagate into the catches
            // below and tear the connection down again.
            OpenDevice();
        }
        catch (COMException ex) when (ex.HResult == REGDB_E_CLASSNOTREG)
        {
            logger.LogWarning("The Grundig AdapterServer is not installed");
            IsGrundigAdapterServerInstalled = false;
            // Also releases any partially created COM objects and undoes the registration.
            TryDeactivate();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not initialize the Grundig AdapterServer");
            GrundigInitializationException = ex;
            TryDeactivate();
        }
    }

    /// <summary>
    /// Turns the LED off, lets go of the device and the AdapterServer and removes the registration
    /// SunWin made. Runs under syncRoot.
    /// </summary>
    private void Deactivate()
    {
        // The timer goes first; a tick that is already queued blocks on syncRoot and then finds
        // adapterControl null.
        StopOpenRetry();
        // Must precede ReleaseHidMic, because SetRecordLed needs hidMic to switch the LED off.
        SetRecordLed(false);
        ReleaseHidMic();

        var control = adapterControl;
        if (control != null)
        {
            // The handlers are detached before the release, so no event reaches this object
            // through a released wrapper.
            control.MicStatEx -= AdapterControl_MicStatEx;
            control.MicStatHW -= AdapterControl_MicStatHW;
            ReleaseComObject(control);
        }
        if (adapterControlManager != null)
        {
            ReleaseComObject(adapterControlManager);
        }
        adapterControl = null;
        adapterControlManager = null;
        // Makes the next activation register the process again.
        isAppRegistered = false;

        // Runs after every COM reference is released; both wrappers only log their failures, so
        // deactivation always reaches its end.
        TryUnregister();
        TryStopBundledServer();
        logger.LogInformation("Deactivated the Grundig AdapterServer");
    }

    private void OpenDevice()
    {
        var control = adapterControl;
        if (control == null) return;

        // IsOpen and IsConnected are int flags, where 0 means false.
        if (control.IsOpen == 0)
        {
            try
            {
                control.AutoDetect = 1;
                control.Open("", 0);
            }
            catch (Exception ex)
            {
                // An open failure is only logged; the recheck below decides whether to retry.
                logger.LogInformation($"The Grundig AdapterServer could not open a device, will retry in {OpenRetryInterval.TotalSeconds} seconds: {ex.Message}");
            }
        }

        // Checked again because Open may return without throwing yet leave the device closed.
        if (control.IsOpen == 0)
        {
            StartOpenRetry();
            return;
        }
        // A successful open stops any retry timer started by an earlier attempt.
        StopOpenRetry();

        // Register the process once.
        if (!isAppRegistered)
        {
            // A result of 0 is only logged; isAppRegistered is set either way, so a refused
            // registration is not retried on later opens or hardware changes.
            var registerResult = control.RegisterApp(processId);
            isAppRegistered = true;
            if (registerResult == 0)
            {
                logger.LogWarning("Could not register SunWin with the Grundig AdapterServer, another application may be registered");
            }
        }

        RefreshDevice();
    }

    private void RefreshDevice()
    {
        var control = adapterControl;
        if (control == null) return;

        // The old HID control is dropped first, so a disconnected or swapped device never keeps a
        // stale LED interface.
        ReleaseHidMic();

        if (control.IsConnected == 0)
        {
            logger.LogInformation("No Grundig device is connected");
            return;
        }

        // Fallback used when the USB properties cannot be read. Example: DP_INTERNATIONAL_MODE
        // maps to InternationalSlideSwitch, DP_PUSH_BUTTONS to PushButtons, and any other value to
        // GrundigSlideSwitch.
        var layout = GrundigDeviceLayout.PushButtons;
        // Used as the name in log messages unless the USB strings can be read.
        var deviceName = control.LastID;

        IUsbAdapter? usbAdapter = null;
        try
        {
            usbAdapter = control.IUsbAdapter;
            var deviceProperties = (tagDEVICEPROPERTIES)usbAdapter.DeviceProperties;
            layout = deviceProperties switch
            {
                tagDEVICEPROPERTIES.DP_INTERNATIONAL_MODE => GrundigDeviceLayout.InternationalSlideSwitch,
                tagDEVICEPROPERTIES.DP_PUSH_BUTTONS => GrundigDeviceLayout.PushButtons,
                _ => GrundigDeviceLayout.GrundigSlideSwitch
            };
            // The X4 format gives four upper-case hex digits with zero padding; for example, 0x1A
            // prints as 001A.
            deviceName = $"{usbAdapter.ProductString} (VID {usbAdapter.VendorID:X4}, PID {usbAdapter.ProductID:X4})";
        }
        catch (Exception ex)
        {
            logger.LogInformation($"Could not read the USB properties of the Grundig device {deviceName}, assumes a record button: {ex.Message}");
        }
        finally
        {
            if (usbAdapter != null)
            {
                // Runs on success and on failure, so the adapter wrapper is never left to the
                // finalizer.
                ReleaseComObject(usbAdapter);
            }
        }

        deviceLayout = layout;
        // Uses the same lock as the MicStatEx handler, so no button event sees a half-reset
        // interpreter; state left over from the previous device is dropped.
        lock (buttonInterpreter)
        {
            buttonInterpreter.Reset();
        }
        logger.LogInformation($"Grundig device {deviceName} connected, layout {layout}");

        // The current recognition state is applied to the new device right away.
        AcquireHidMic(control);
        UpdateRecordLed();
    }

    private void AcquireHidMic(AdapterControl control)
    {
        object? innerInterface = null;
        try
        {
            innerInterface = control.InnerInterfaceEx;
            // Only an object implementing IGrundigHidMic3 is kept; otherwise the finally releases
            // it.
            if (innerInterface is IGrundigHidMic3 hidMic)
            {
                this.hidMic = hidMic;
                // Clearing the local keeps the finally from releasing the object that the field
                // now owns.
                innerInterface = null; // ownership moved
            }
            else
            {
                logger.LogInformation("The Grundig device has no HID control, the record LED is not controlled");
            }
        }
        catch (Exception ex)
        {
            logger.LogInformation($"Could not get the HID control of the Grundig device, the record LED is not controlled: {ex.Message}");
        }
        finally
        {
            if (innerInterface != null)
            {
                ReleaseComObject(innerInterface);
            }
        }
    }

    private void ReleaseHidMic()
    {
        var hidMic = this.hidMic;
        // The field is cleared before the release, so a later SetRecordLed sees null instead of a
        // released wrapper.
        this.hidMic = null;
        if (hidMic != null)
        {
            ReleaseComObject(hidMic);
        }
    }

    /// <summary>
    /// Queued because it is called from property-change and COM event handlers; syncRoot orders it
    /// after any activation already in progress.
    /// </summary>
    private void QueueRecordLedUpdate() => Task.Run(() =>
    {
        lock (syncRoot)
        {
            if (isDisposed) return;
            UpdateRecordLed();
        }
    });

    // Pushes the recognition state into the recorder LED, the LED stays off while Grundig
    // is disabled by the user.
    private void UpdateRecordLed()
    {
        // Example: recognition is running but EnableGrundig is false, so the LED is set off.
        var recognizing = liveRecognition.IsRunning;
        SetRecordLed(recognizing && userInformation.EnableGrundig);
    }

    private void SetRecordLed(bool on)
    {
        var hidMic = this.hidMic;
        if (hidMic == null) return;

        try
        {
            // Index 0 is the red recording LED; other outputs are left untouched.
            hidMic.SetOut(0, on ? 1 : 0);
            logger.LogDebug($"Set the red LED of the Grundig device {(on ? "on" : "off")}");
        }
        catch (Exception ex)
        {
            logger.LogInformation($"Could not set the red LED of the Grundig device {(on ? "on" : "off")}: {ex.Message}");
        }
    }

    private void StartOpenRetry()
    {
        // Only one timer exists; repeated calls while retrying keep the existing schedule.
        if (openRetryTimer != null) return;

        // Keep retrying until a device can be opened.
        openRetryTimer = new Timer(_ =>
        {
            lock (syncRoot)
            {
                // Checked under the lock because Deactivate or Dispose may have run since the tick
                // was queued.
                if (isDisposed || adapterControl == null) return;
                try
                {
                    OpenDevice();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to open the Grundig device");
                }
            }
        }, null, OpenRetryInterval, OpenRetryInterval);
    }

    private void StopOpenRetry()
    {
        openRetryTimer?.Dispose();
        openRetryTimer = null;
    }

    private void TryUnregister()
    {
        try
        {
            registration.Unregister();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to remove the per-user registration of the Grundig AdapterServer");
        }
    }

    private void TryAddBundledServerToJob()
    {
        try
        {
            // Failure only logs, because the device connection works without it.
            registration.AddRunningServerTo(KillOnCloseJobObject.Shared);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to make the Grundig AdapterServer shipped with SunWin exit with SunWin");
        }
    }

    private void TryStopBundledServer()
    {
        try
        {
            registration.StopRunningServer(StopServerGracePeriod);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to stop the Grundig AdapterServer shipped with SunWin");
        }
    }

    /// <summary>
    /// If Deactivate throws part way, the references to the COM objects are dropped without
    /// release, so the next activation starts fresh, and the registration cleanup still runs.
    /// </summary>
    private void TryDeactivate()
    {
        try
        {
            Deactivate();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to deactivate the Grundig AdapterServer");
            hidMic = null;
            adapterControl = null;
            adapterControlManager = null;
            TryUnregister();
            TryStopBundledServer();
        }
    }

    private void AdapterControl_MicStatHW(string hardware, string lastHardware)
    {
        // Only logs on the event thread; the real handling is queued so the COM callback returns
        // at once, and it takes syncRoot like other COM work.
        logger.LogInformation($"Grundig AdapterServer hardware changed from '{lastHardware}' to '{hardware}'");
        Task.Run(() =>
        {
            lock (syncRoot)
            {
                if (isDisposed || adapterControl == null) return;
                try
                {
                    // A closed control means no device yet, so a full open, including
                    // registration, is tried; otherwise the layout and HID control are reread for
                    // a device that may have changed.
                    if (adapterControl.IsOpen == 0)
                    {
                        // No device is open yet, try to open one now.
                        OpenDevice();
                    }
                    else
                    {
                        // Reread the device layout and the HID control of the device.
                        RefreshDevice();
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to handle the Grundig hardware change");
                }
            }
        });
    }

    private void AdapterControl_MicStatEx(int micStat, int micStatClickType, string description)
    {
        try
        {
            logger.LogDebug($"Received Grundig event {(tagMICSTAT)micStat}/{(tagMICSTAT_CLICKTYPE)micStatClickType} ({description})");

            // Also covers events that arrive while a disable is still tearing the connection down.
            if (!userInformation.EnableGrundig)
            {
                logger.LogInformation($"Received Grundig event {(tagMICSTAT)micStat}/{(tagMICSTAT_CLICKTYPE)micStatClickType} - Grundig is disabled in SunWin, will ignore the event");
                return;
            }

            bool shouldToggle;
            lock (buttonInterpreter)
            {
                // Receives the layout, the raw status, the click type, the current recognition
                // state and the push-to-talk setting; which presses or clicks toggle is decided
                // there.
                shouldToggle = buttonInterpreter.ShouldToggle(deviceLayout, micStat, micStatClickType, liveRecognition.IsRunning, userInformation.EnableDictaphonePushToTalk);
            }
            if (shouldToggle)
            {
                logger.LogInformation($"Received Grundig event {(tagMICSTAT)micStat}/{(tagMICSTAT_CLICKTYPE)micStatClickType} - Toggles the microphone");
                // Subscribers run synchronously on this thread, and their exceptions land in the
                // catch below.
                OnToggleMicrophone?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // An event that does not toggle still requeues an LED update, so the LED is
                // reasserted from the recognition state.
                QueueRecordLedUpdate();
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, $"Failed to handle Grundig event {micStat}/{micStatClickType}");
        }
    }

    private void ReleaseComObject(object comObject)
    {
        // Releases the COM reference right away instead of waiting for the finalizer.
        try
        {
            // Exceptions are only logged at debug level, so the cleanup paths that call this
            // continue.
            Marshal.ReleaseComObject(comObject);
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Failed to release Grundig COM object");
        }
    }

    public void Dispose()
    {
        // The handlers are detached first so no new activation or LED task is queued; isDisposed
        // then makes tasks and timer ticks that are already queued return without touching COM.
        userInformation.PropertyChanged -= UserInformation_PropertyChanged;
        liveRecognition.PropertyChanged -= LiveRecognition_PropertyChanged;
        isDisposed = true;

        // The COM calls may be stuck by a non-responding AdapterServer, never block
        // SunWin shutdown on them forever.
        if (!Task.Run(() =>
            {
                lock (syncRoot)
                {
                    TryDeactivate();
                }
            }).Wait(DisposeTimeout))
        {
            // Reached when Wait returns false after DisposeTimeout; the deactivation task is not
            // cancelled and may still finish later.
            logger.LogWarning("Timed out deactivating the Grundig AdapterServer");
        }
    }
}
