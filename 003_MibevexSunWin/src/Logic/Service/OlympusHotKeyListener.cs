using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Mibevex.SunWin.Model;
using Mibevex.Sun.Shared.Logic;

using interop.SoltaRel;

using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service;

public partial class OlympusHotKeyListener : BaseNotifyPropertyChanged, IDisposable
{
    #region Constants

    /// <summary>
    /// The device types that are handled.
    /// </summary>
    private const oaDeviceType SupportedDeviceTypes = oaDeviceType.oaDeviceRMBaseDevice | oaDeviceType.oaDeviceKFBaseDevice;
    /// <summary>
    /// The microphone of a newly connected device is assumed to be live.
    /// </summary>
    private const bool MicrophoneLiveWhenConnected = true;

    /// <summary>
    /// The audio windows measured before a REC button press and after its release, in milliseconds.
    /// </summary>
    private const int ScoreBeforeOffsetMilliseconds = 650;
    /// <summary>
    /// Example: the before window covers -650 to -100 ms around the press, and the after window
    /// covers +300 to +800 ms around the release.
    /// </summary>
    private const int ScoreBeforeLengthMilliseconds = 550;
    private const int ScoreAfterOffsetMilliseconds = 300;
    private const int ScoreAfterLengthMilliseconds = 500;

    #endregion

    #region Fields

    /// <summary>
    /// Records the REC buttons whose function has been disabled by SunWin, so a session cut short
    /// restores the buttons of exactly these devices afterwards.
    /// </summary>
    private static readonly string DisabledRecButtonsFile = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Mibevex SUN", "App data", "OlympusDisabledRecButtons.txt");

    /// <summary>
    /// This bounds how long Dispose waits for the SDK lock and its deactivation.
    /// </summary>
    private static readonly TimeSpan DisposeTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// All access to the Olympus device manager and the attached devices is serialized on this object,
    /// the device events and the configuration changes may arrive on threads of the pool.
    /// </summary>
    private readonly object syncRoot = new();

    /// <summary>
    /// The attached Olympus devices, keyed by their device handle.
    /// </summary>
    private readonly Dictionary<uint, AttachedDevice> attachedDevices = new();

    private readonly LiveRecognition liveRecognition;
    private readonly ILogger<OlympusHotKeyListener> logger;
    private readonly UserInformation userInformation;

    private OADeviceManager? deviceManager;
    private bool isDisposed;

    /// <summary>
    /// One Olympus device, its REC button state and the peripherals needed to track and control the microphone state.
    /// </summary>
    private sealed record AttachedDevice(OADevice Device, IOAButtonEvent_OnButtonNotifyEventHandler Handler, DeviceState State, IOARmDevice? LedDevice, IOARmSettings2? RecButtonSettings, string RecButtonKey);

    /// <summary>
    /// The tracked microphone state of one attached device.
    /// </summary>
    private sealed class DeviceState
    {
        public DeviceState(string name, oaDeviceType type, bool isPushButton, bool hasHardwareMicrophoneSwitch, OlympusRecMicAudioMonitor? audioMonitor)
        {
            Name = name;
            Type = type;
            IsPushButton = isPushButton;
            // A new device is assumed live, matching MicrophoneLiveWhenConnected. Audio
            // verification corrects this after the first REC release.
            IsMicrophoneLive = true;
            HasHardwareMicrophoneSwitch = hasHardwareMicrophoneSwitch;
            AudioMonitor = audioMonitor;
        }

        public string Name { get; }
        public oaDeviceType Type { get; }
        public bool IsPushButton { get; }
        public bool IsMicrophoneLive { get; set; }
        /// <summary>
        /// True for devices whose REC button mutes and unmutes their microphone, their microphone state follows the button.
        /// </summary>
        public bool HasHardwareMicrophoneSwitch { get; }
        /// <summary>
        /// Measures the audio of the device, null if none is available.
        /// </summary>
        public OlympusRecMicAudioMonitor? AudioMonitor { get; }
        /// <summary>
        /// The audio score of the window before the last REC button press, cleared once a press completes.
        /// </summary>
        public double? ScoreBeforePress { get; set; }
        /// <summary>
        /// Increased with every verified REC button release, invalidates pending audio measurements of earlier presses.
        /// </summary>
        public int PressSequence { get; set; }
    }

    /// <summary>
    /// Raised when the microphone should be toggled.
    /// </summary>
    public event EventHandler? OnToggleMicrophone;

    /// <summary>
    /// Set if the Olympus Audio SDK could not be initialized or the device manager not be acquired.
    /// </summary>
    public Exception? OlympusInitializationException
    {
        get => _OlympusInitializationException;
        set => SetField(ref _OlympusInitializationException, value);
    }
    private Exception? _OlympusInitializationException;

    #endregion

    #region Methods

    public OlympusHotKeyListener(LiveRecognition liveRecognition, ILogger<OlympusHotKeyListener> logger, UserInformation userInformation)
    {
        this.liveRecognition = liveRecognition;
        this.logger = logger;
        this.userInformation = userInformation;

        userInformation.PropertyChanged += UserInformation_PropertyChanged;
        liveRecognition.PropertyChanged += LiveRecognition_PropertyChanged;

        // Activation is queued rather than run here. The constructor does not wait for the SDK,
        // and OlympusInitializationException may be set later.
        ToggleOlympusActivation();
    }

    private static bool IsDrSeries(string deviceName)
    {
        return deviceName.StartsWith("DR-", StringComparison.OrdinalIgnoreCase);
    }

    private static bool SupportsLedControl(string deviceName)
    {
        // Only these exact device names are excluded. Any other name, including other DR models,
        // is treated as supporting LED control.
        return deviceName != "DR-1000" && deviceName != "DR-2000";
    }

    private void LiveRecognition_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(LiveRecognition.IsRunning))
            QueueRecordLedUpdate();
    }

    private void UserInformation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UserInformation.EnableOlympus))
            ToggleOlympusActivation();
    }

    /// <summary>
    /// Toggles the Olympus device activation based on the configuration. Runs on a pool thread.
    /// </summary>
    private void ToggleOlympusActivation()
    {
        Task.Run(() =>
        {
            lock (syncRoot)
            {
                // Activation runs asynchronously, so the listener may already have been disposed
                // by the time the task acquires the lock.
                if (isDisposed)
                    return;

                // Only a real change is acted on. Repeated notifications with the same value
                // neither activate twice nor deactivate an inactive manager.
                if (userInformation.EnableOlympus && deviceManager == null)
                    Activate();
                else
                if (!userInformation.EnableOlympus && deviceManager != null)
                    Deactivate();
            }
        });
    }

    /// <summary>
    /// Acquires the device manager of the Olympus Audio SDK; the devices are attached as it
    /// reports them connected. Runs under syncRoot.
    /// </summary>
    private void Activate()
    {
        try
        {
            deviceManager = new OADeviceManager();
            deviceManager.OnDeviceNotify += DeviceManager_OnDeviceNotify;
            OlympusInitializationException = null;
            logger.LogInformation("Activated the Olympus Audio SDK");
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not initialize the Olympus Audio SDK");
            OlympusInitializationException = ex;
            deviceManager = null;
        }
    }

    /// <summary>
    /// Gives every attached device its LEDs and REC button function back, detaches it and
    /// terminates the device manager. Runs under syncRoot.
    /// </summary>
    private void Deactivate()
    {
        var manager = deviceManager;
        if (manager == null)
            return;

        manager.OnDeviceNotify -= DeviceManager_OnDeviceNotify;

        foreach (var handle in attachedDevices.Keys.ToList())
        {
            var attached = attachedDevices[handle];
            ReleaseLedControl(attached);
            RestoreRecButtonFunction(attached);
            // RestoreRecButtonFunction has released the settings, DetachDevice must not again.
            attachedDevices[handle] = attached with { RecButtonSettings = null };
            DetachDevice(handle);
        }

        ((IOADeviceManager)manager).Terminate();
        ReleaseComObject(manager);
        deviceManager = null;
        logger.LogInformation("Deactivated the Olympus Audio SDK");
    }

    /// <summary>
    /// Attaches a connected device: takes its REC LED, disables the microphone function of its REC
    /// button and listens to its buttons. Runs under syncRoot.
    /// </summary>
    private void AttachDevice(OADevice device)
    {
        var handle = device.Handle;
        var deviceName = device.ModelName;
        var deviceType = device.DeviceType;

        if ((deviceType & SupportedDeviceTypes) == 0)
        {
            logger.LogInformation("Olympus device {deviceName} of type {deviceType} is not supported, will ignore it", deviceName, deviceType);
            ReleaseComObject(device);
            return;
        }

        // The serial number tells devices of the same model apart across sessions.
        var recButtonKey = $"{deviceName}/{device.SerialNumber}";

        var ledDevice = TakeLedControl(device, deviceName, deviceType);

        // The REC button of the DR series does not switch the microphone.
        IOARmSettings2? recButtonSettings = null;
        var hasHardwareMicrophoneSwitch = false;
        if (deviceType.HasFlag(oaDeviceType.oaDeviceRMBaseDevice) && !IsDrSeries(deviceName))
            recButtonSettings = DisableRecButtonFunction(device, deviceName, recButtonKey, out hasHardwareMicrophoneSwitch);

        // The audio is only measured to verify a microphone that the REC button switches.
        var audioMonitor = hasHardwareMicrophoneSwitch ? OlympusRecMicAudioMonitor.TryCreate(device.VendorID, device.ProductID, logger) : null;

        var state = new DeviceState(deviceName, deviceType, device.IsPushButton, hasHardwareMicrophoneSwitch, audioMonitor);
        IOAButtonEvent_OnButtonNotifyEventHandler handler = (buttonID, functionID, buttonEvent) => Device_OnButtonNotify(state, buttonID, functionID, buttonEvent);
        ((IOAButtonEvent_Event)device).OnButtonNotify += handler;

        var attached = new AttachedDevice(device, handler, state, ledDevice, recButtonSettings, recButtonKey);
        attachedDevices[handle] = attached;
        UpdateRecordLed(attached);

        logger.LogInformation("Olympus device {deviceName} of type {deviceType} connected with handle {handle}", deviceName, deviceType, handle);
    }

    private void TryDeactivate()
    {
        try
        {
            Deactivate();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to deactivate Olympus Audio SDK");
            // The manager is cleared even when deactivation failed, so a later configuration
            // change can activate again.
            deviceManager = null;
        }
    }

    /// <summary>
    /// Takes control of a device's record LED if the device supports it. Switches the LED control mode to command mode.
    /// </summary>
    private IOARmDevice? TakeLedControl(OADevice device, string deviceName, oaDeviceType deviceType)
    {
        if (!deviceType.HasFlag(oaDeviceType.oaDeviceRMBaseDevice))
            return null;

        if (!SupportsLedControl(deviceName))
        {
            logger.LogInformation("Olympus device {deviceName} does not support LED control, the REC LED is not controlled", deviceName);
            return null;
        }

        try
        {
            var rmDevice = (IOARmDevice)device;

            // The mode is only written when it differs from command mode.
            var previousMode = rmDevice.LEDControlMode;
            if (previousMode != oaLEDControlMode.oaLEDControlCommand)
            {
                logger.LogInformation("Olympus device {deviceName} was in {mode} LED control mode when connected, switches to command mode", deviceName, previousMode);
                rmDevice.LEDControlMode = oaLEDControlMode.oaLEDControlCommand;
            }
            else
                logger.LogInformation("Olympus device {deviceName} reported command LED control mode when connected", deviceName);

            // All LEDs start off, so no LED state from before the takeover stays visible while the
            // device is in command mode.
            TurnOffAllLeds(rmDevice);

            return rmDevice;
        }
        catch (Exception ex)
        {
            logger.LogInformation("Could not take control of the LEDs of Olympus device {deviceName}, the REC LED is not controlled: {message}", deviceName, ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Turns the record LED off and gives the LED control back to the Olympus device itself.
    /// </summary>
    private void ReleaseLedControl(AttachedDevice attached)
    {
        var rmDevice = attached.LedDevice;
        if (rmDevice == null)
            return;

        try
        {
            TurnOffAllLeds(rmDevice);
            // The LEDs are turned off before control returns to the device, so the REC LED does
            // not stay lit after release.
            rmDevice.LEDControlMode = oaLEDControlMode.oaLEDControlDefault;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to give the control of the LEDs back to Olympus device {deviceName}", attached.State.Name);
        }
    }

    /// <summary>
    /// Explicitly sets all LEDs off.
    /// </summary>
    private static void TurnOffAllLeds(IOARmDevice rmDevice)
    {
        // Each colour is set on its own, so a colour the device rejects does not stop the
        // remaining colours from being set.
        foreach (var color in Enum.GetValues<oaRmLEDColor>())
        {
            try
            {
                rmDevice.set_ControlLED(color, oaRmLEDMode.oaRmLEDOff);
            }
            catch (COMException)
            {
                // Some devices do not support all LEDs.
            }
        }
    }

    /// <summary>
    /// Updates the REC LED of all attached devices in the background, it is lit while the recognizer is recording.
    /// </summary>
    private void QueueRecordLedUpdate()
    {
        Task.Run(() =>
        {
            lock (syncRoot)
            {
                // LED updates are skipped when the SDK is inactive, because the devices in the
                // dictionary cannot be reached then.
                if (isDisposed || deviceManager == null)
                    return;

                foreach (var attached in attachedDevices.Values)
                    UpdateRecordLed(attached);
            }
        });
    }

    private void UpdateRecordLed(AttachedDevice attached)
    {
        var rmDevice = attached.LedDevice;
        if (rmDevice == null)
            return;

        // The LED is lit only while Olympus is enabled and the recognizer is running. Disabling
        // Olympus therefore turns it off at the next update.
        var on = userInformation.EnableOlympus && liveRecognition.IsRunning;

        try
        {
            rmDevice.set_ControlLED(oaRmLEDColor.oaRmLEDColor_Rec, on ? oaRmLEDMode.oaRmLEDOn : oaRmLEDMode.oaRmLEDOff);
            logger.LogDebug("Set the REC LED of Olympus device {deviceName} {state}", attached.State.Name, on ? "on" : "off");
        }
        catch (Exception ex)
        {
            logger.LogInformation("Could not set the REC LED of Olympus device {deviceName} {state}: {message}", attached.State.Name, on ? "on" : "off", ex.Message);
        }
    }

    /// <summary>
    /// Disables the REC button's recording function on devices that have it assigned, so the button does not mute the microphone.
    /// The settings object is handed back to be kept while the device is attached, so the function can be restored later.
    /// </summary>
    private IOARmSettings2? DisableRecButtonFunction(OADevice device, string deviceName, string recButtonKey, out bool hasHardwareMicrophoneSwitch)
    {
        // The default assumes the REC button still switches the microphone. Any exception before
        // the function is read keeps this value, so tracking follows the button.
        hasHardwareMicrophoneSwitch = true;

        // The COM object is kept and handed over to the caller, other exits release it.
        IOARmSettings2? settings = null;
        var releaseSettings = true;

        try
        {
            var rmDevice = (IOARmDevice2)device;

            var iid = typeof(IOARmSettings2).GUID;
            var settingsPtr = IntPtr.Zero;
            rmDevice.QueryRmFunctionInterface(ref iid, ref settingsPtr);
            try
            {
                settings = (IOARmSettings2)Marshal.GetObjectForIUnknown(settingsPtr);
            }
            finally
            {
                // GetObjectForIUnknown takes its own reference on the interface, so the reference
                // returned through settingsPtr is released here. The finally block releases it
                // even if the cast throws, so the pointer is never leaked.
                Marshal.Release(settingsPtr);
            }

            var recFunction = settings.get_Basic_CustomButton_Function(oaButtonID.oaButtonID_Rec);
            if (recFunction == oaFunctionID.oaFunctionID_m_Record)
            {
                // The key is written to the file before the device is changed. If Transfer fails
                // or the process ends before the function is restored, the next session finds the
                // key and restores this device's button.
                SetRecButtonDisabledBySunWin(recButtonKey, true);
                settings.set_Basic_CustomButton_Function(oaButtonID.oaButtonID_Rec, oaFunctionID.oaFunctionID_None);
                settings.Transfer();

                hasHardwareMicrophoneSwitch = false;
                releaseSettings = false;
                logger.LogInformation("Disabled the REC button function of Olympus device {deviceName}, so it does not mute the microphone", deviceName);
            }
            else
            if (recFunction == oaFunctionID.oaFunctionID_None)
            {
                hasHardwareMicrophoneSwitch = false;

                // A function of None that is listed in the file was disabled by this program, so
                // the settings are kept to restore it. A function of None that is not listed was
                // set by the user and is left as it is.
                if (ReadRecButtonsDisabledBySunWin().Contains(recButtonKey))
                {
                    // An earlier session has disabled the function without restoring it, keep the settings and restore this device when done.
                    releaseSettings = false;
                    logger.LogInformation("The REC button function of Olympus device {deviceName} is still disabled by an earlier session, will restore it when done", deviceName);
                }
                else
                    logger.LogInformation("The REC button function of Olympus device {deviceName} is disabled on the device (e.g. with the RecMic Configuration Tool), will leave it disabled", deviceName);
            }
            else
            {
                hasHardwareMicrophoneSwitch = false;
                logger.LogInformation("The REC button of Olympus device {deviceName} is assigned {functionID}, will leave it", deviceName, recFunction);
            }
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not disable the REC button function of Olympus device {deviceName}, the REC button will mute and unmute the microphone", deviceName);
        }

        if (releaseSettings && settings != null)
            ReleaseComObject(settings);

        // Settings are returned only when they must be kept for a later restore. Every other path
        // has already released them and returns null.
        return releaseSettings ? null : settings;
    }

    /// <summary>
    /// Sets the REC button function back to its recording function and transfers the change to the device.
    /// </summary>
    private void RestoreRecButtonFunction(AttachedDevice attached)
    {
        var settings = attached.RecButtonSettings;
        if (settings == null)
            return;

        try
        {
            settings.set_Basic_CustomButton_Function(oaButtonID.oaButtonID_Rec, oaFunctionID.oaFunctionID_m_Record);
            settings.Transfer();
            // The key is removed only after Transfer succeeds. If the restore fails, the key stays
            // in the file, and a later session restores the button again.
            SetRecButtonDisabledBySunWin(attached.RecButtonKey, false);
            logger.LogInformation("Restored the REC button function of Olympus device {deviceName}", attached.State.Name);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to restore the REC button function of Olympus device {deviceName}", attached.State.Name);
        }

        // The settings object is released whether or not the restore succeeded. The caller must
        // not use RecButtonSettings afterwards.
        ReleaseComObject(settings);
    }

    private HashSet<string> ReadRecButtonsDisabledBySunWin()
    {
        try
        {
            // A missing or unreadable file gives an empty set, so no device is treated as disabled
            // by an earlier session.
            if (File.Exists(DisabledRecButtonsFile))
                return File.ReadAllLines(DisabledRecButtonsFile).Where(line => line.Length > 0).ToHashSet();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to read {file}", DisabledRecButtonsFile);
        }

        return new HashSet<string>();
    }

    private void SetRecButtonDisabledBySunWin(string recButtonKey, bool disabled)
    {
        var recButtons = ReadRecButtonsDisabledBySunWin();

        // Add and Remove return false when the set already matches the requested state. In that
        // case the file is not rewritten.
        if (!(disabled ? recButtons.Add(recButtonKey) : recButtons.Remove(recButtonKey)))
            return;

        try
        {
            // The folder is created on the first write, because it may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(DisabledRecButtonsFile)!);
            File.WriteAllLines(DisabledRecButtonsFile, recButtons);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to write {file}", DisabledRecButtonsFile);
        }
    }

    private void DetachDevice(uint handle)
    {
        // An unknown handle, or one detached twice, is ignored.
        if (!attachedDevices.Remove(handle, out var attached))
            return;

        try
        {
            ((IOAButtonEvent_Event)attached.Device).OnButtonNotify -= attached.Handler;
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Failed to detach button handler from Olympus device with handle {handle}", handle);
        }

        // The audio monitor is disposed before the COM objects are released.
        attached.State.AudioMonitor?.Dispose();

        if (attached.RecButtonSettings != null)
            ReleaseComObject(attached.RecButtonSettings);

        ReleaseComObject(attached.Device);

        logger.LogInformation("Olympus device with handle {handle} disconnected", handle);
    }

    private void DeviceManager_OnDeviceNotify(oaDeviceEvent eventType, uint deviceHandle)
    {
        Task.Run(() =>
        {
            lock (syncRoot)
            {
                // Events that arrive after deactivation or disposal are ignored, because
                // deviceManager may already be released.
                if (isDisposed || deviceManager == null)
                    return;

                try
                {
                    switch (eventType)
                    {
                        case oaDeviceEvent.oaDeviceConnected:
                            // Device lookups and attachment run under syncRoot, so they cannot
                            // overlap with detaching or deactivation.
                            AttachDevice(deviceManager.GetDevice(deviceHandle));
                            break;
                        case oaDeviceEvent.oaDeviceDisconnected:
                            DetachDevice(deviceHandle);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to handle Olympus device event {eventType} for device handle {deviceHandle}", eventType, deviceHandle);
                }
            }
        });
    }

    private static bool IsRecordButton(oaDeviceType deviceType, oaButtonID buttonID, oaFunctionID functionID)
    {
        // Key function devices: the REC button listened on its own button ID.
        if (deviceType.HasFlag(oaDeviceType.oaDeviceKFBaseDevice))
            return buttonID == oaButtonID.oaButtonID_2;

        // Other devices: the record button or the button assigned the record function.
        return buttonID == oaButtonID.oaButtonID_Rec || functionID == oaFunctionID.oaFunctionID_m_Record;
    }

    private void Device_OnButtonNotify(DeviceState device, oaButtonID buttonID, oaFunctionID functionID, oaButtonEvent buttonEvent)
    {
        logger.LogDebug("Recieved Olympus event {buttonID}/{functionID}/{buttonEvent} from device {deviceName}", buttonID, functionID, buttonEvent, device.Name);

        // Every button event refreshes the LEDs, because the device may have changed its LED on
        // its own when the button was pressed.
        QueueRecordLedUpdate();

        // Track the microphone state from REC button presses: the audio is scored on the press,
        // the state is toggled and verified from the audio on the release.
        var hardwareSwitch = device.HasHardwareMicrophoneSwitch && buttonID == oaButtonID.oaButtonID_Rec;

        if (hardwareSwitch && buttonEvent == oaButtonEvent.oaButtonEvent_Down && device.AudioMonitor != null)
        {
            var monitor = device.AudioMonitor;
            // The window starts 650 ms before the press and is 550 ms long. It ends 100 ms before
            // the press, which keeps the click of the button out of the score.
            var scoreBefore = monitor.Score(monitor.Position - monitor.SamplesFromMilliseconds(ScoreBeforeOffsetMilliseconds), monitor.SamplesFromMilliseconds(ScoreBeforeLengthMilliseconds));
            lock (device)
                device.ScoreBeforePress = scoreBefore;
        }

        if (hardwareSwitch && buttonEvent == oaButtonEvent.oaButtonEvent_Up)
        {
            // Device state is shared with the verification tasks, so its fields are changed only
            // under the device lock.
            lock (device)
                device.IsMicrophoneLive = !device.IsMicrophoneLive;

            logger.LogInformation("Olympus device {deviceName} microphone is now {state}", device.Name, device.IsMicrophoneLive ? "live" : "muted");

            VerifyMicrophoneStateFromAudio(device);
        }

        if (!userInformation.EnableOlympus)
        {
            logger.LogInformation("Recieved Olympus event {buttonID}/{buttonEvent} from device {deviceName} - Olympus is disabled in SunWin, will ignore the event", buttonID, buttonEvent, device.Name);
            return;
        }

        if (!IsRecordButton(device.Type, buttonID, functionID))
            return;

        if (hardwareSwitch)
        {
            HandleHardwareMicrophoneSwitch(device, buttonID, buttonEvent);
            return;
        }

        // Switch buttons on RM devices report Down when switched on and Up when switched off. The
        // recognition state is only brought into line with the switch, never toggled blindly.
        if (device.Type.HasFlag(oaDeviceType.oaDeviceRMBaseDevice) && !device.IsPushButton)
        {
            // Switch buttons: the button state follows the recognition state.
            if (buttonEvent == oaButtonEvent.oaButtonEvent_Down && !liveRecognition.IsRunning)
                ToggleMicrophone(device, buttonID, buttonEvent);
            else
            if (buttonEvent == oaButtonEvent.oaButtonEvent_Up && liveRecognition.IsRunning)
                ToggleMicrophone(device, buttonID, buttonEvent);

            return;
        }

        // Push buttons: hold the button down to record and release it to stop,
        // or without push to talk press once to start and again to stop.
        if (userInformation.EnableDictaphonePushToTalk)
        {
            // Push to talk.
            if (liveRecognition.IsRunning && buttonEvent == oaButtonEvent.oaButtonEvent_Up)
                ToggleMicrophone(device, buttonID, buttonEvent);
            else
            if (!liveRecognition.IsRunning && buttonEvent == oaButtonEvent.oaButtonEvent_Down)
                ToggleMicrophone(device, buttonID, buttonEvent);
        }
        else
        {
            // No push to talk: every release toggles the microphone.
            if (buttonEvent == oaButtonEvent.oaButtonEvent_Up)
                ToggleMicrophone(device, buttonID, buttonEvent);
        }
    }

    /// <summary>
    /// Devices whose record button mutes and unmutes the microphone itself: the recognizer is started and stopped
    /// so it follows the device microphone.
    /// </summary>
    private void HandleHardwareMicrophoneSwitch(DeviceState device, oaButtonID buttonID, oaButtonEvent buttonEvent)
    {
        // With push to talk, the press starts recording only if the tracked microphone is muted
        // and the recognizer is stopped. Any release while running stops it.
        if (userInformation.EnableDictaphonePushToTalk)
        {
            // Push to talk: unmute and record on the press, mute and stop on the release.
            if (buttonEvent == oaButtonEvent.oaButtonEvent_Down && !device.IsMicrophoneLive && !liveRecognition.IsRunning)
                ToggleMicrophone(device, buttonID, buttonEvent);
            else
            if (buttonEvent == oaButtonEvent.oaButtonEvent_Up && liveRecognition.IsRunning)
                ToggleMicrophone(device, buttonID, buttonEvent);
        }
        else
        if (buttonEvent == oaButtonEvent.oaButtonEvent_Up)
        {
            // No push to talk: the microphone state and the recognition state toggle together.
            if (device.IsMicrophoneLive != liveRecognition.IsRunning)
                ToggleMicrophone(device, buttonID, buttonEvent);
            else
                logger.LogInformation("Recieved Olympus event {buttonID}/{buttonEvent} from device {deviceName} - The recognizer is already {state}, matching the device microphone, will not toggle",
                    buttonID, buttonEvent, device.Name, liveRecognition.IsRunning ? "running" : "stopped");
        }
    }

    /// <summary>
    /// Checks the audio score from after a REC button release against the score from before the press and corrects the tracked
    /// microphone state if the audio shows otherwise.
    /// </summary>
    private void VerifyMicrophoneStateFromAudio(DeviceState device)
    {
        var monitor = device.AudioMonitor;
        if (monitor == null)
            return;

        double? scoreBefore;
        int sequence;
        lock (device)
        {
            scoreBefore = device.ScoreBeforePress;
            device.ScoreBeforePress = null;
            // The sequence is increased under the same lock that clears ScoreBeforePress. Each
            // release therefore gets a unique number, and a press score is used by at most one
            // verification.
            sequence = ++device.PressSequence;
        }

        if (scoreBefore == null)
        {
            logger.LogInformation("No audio from before the REC press on {deviceName}, cannot verify the microphone state", device.Name);
            return;
        }

        // The position is read now, not inside the task. A delayed start of the task would
        // otherwise shift the after window further from the release.
        var releasePosition = monitor.Position;
        Task.Run(async () =>
        {
            try
            {
                // The window starts 300 ms after the release and is 500 ms long, so it covers
                // 300–800 ms after the release. The measurement waits at most 3 seconds for that
                // audio, and null means it did not arrive.
                var scoreAfter = await monitor.ScoreWhenAvailable(
                    releasePosition + monitor.SamplesFromMilliseconds(ScoreAfterOffsetMilliseconds),
                    monitor.SamplesFromMilliseconds(ScoreAfterLengthMilliseconds),
                    TimeSpan.FromSeconds(3)).ConfigureAwait(false);

                if (scoreAfter == null)
                {
                    logger.LogInformation("No audio from after the REC press on {deviceName}, cannot verify the microphone state", device.Name);
                    return;
                }

                var liveAfterPress = OlympusRecMicAudioMonitor.IsLiveAfterPress(scoreBefore.Value, scoreAfter.Value);
                var correctedState = false;

                lock (device)
                {
                    // Only the measurement for the latest release may change the state. An older
                    // task that finishes late returns here without touching IsMicrophoneLive.
                    if (sequence != device.PressSequence)
                        return;  // A newer REC button event has arrived while measuring, the audio does not describe its state.

                    logger.LogInformation("Olympus device {deviceName} audio score before/after REC: {scoreBefore:0.0000000}/{scoreAfter:0.0000000} " +
                        "(ratio {ratio:0.00}) - detected {detected}, tracked {tracked}",
                        device.Name, scoreBefore.Value, scoreAfter.Value, scoreAfter.Value / scoreBefore.Value, liveAfterPress == null ? "nothing conclusive" : liveAfterPress.Value ? "live" : "muted", device.IsMicrophoneLive ? "live" : "muted");

                    // An inconclusive result (null) never changes the tracked state. Only a clear
                    // live or muted reading that differs from the tracked state corrects it.
                    if (liveAfterPress != null && liveAfterPress.Value != device.IsMicrophoneLive)
                    {
                        device.IsMicrophoneLive = liveAfterPress.Value;
                        correctedState = true;
                    }
                }

                // Outside push to talk, a corrected state is followed by a toggle of the
                // recognizer so the two match again. With push to talk, the recognizer is left as
                // it is.
                if (correctedState)
                {
                    logger.LogInformation("Olympus device {deviceName} microphone is actually {state}, corrected the tracked state", device.Name, liveAfterPress!.Value ? "live" : "muted");

                    // The recognition state may have been wrong, toggle it so it matches the microphone.
                    if (userInformation.EnableOlympus && !userInformation.EnableDictaphonePushToTalk && liveRecognition.IsRunning != liveAfterPress.Value)
                    {
                        logger.LogInformation("Toggles the microphone so the recognizer matches the {deviceName} microphone", device.Name);
                        OnToggleMicrophone?.Invoke(this, System.EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to verify the microphone state of {deviceName}", device.Name);
            }
        });
    }

    private void ToggleMicrophone(DeviceState device, oaButtonID buttonID, oaButtonEvent buttonEvent)
    {
        logger.LogInformation("Recieved Olympus event {buttonID}/{buttonEvent} from device {deviceName} - Toggles the microphone", buttonID, buttonEvent, device.Name);
        OnToggleMicrophone?.Invoke(this, System.EventArgs.Empty);
    }

    private void ReleaseComObject(object comObject)
    {
        try
        {
            Marshal.ReleaseComObject(comObject);
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Failed to release Olympus COM object");
        }
    }

    public void Dispose()
    {
        userInformation.PropertyChanged -= UserInformation_PropertyChanged;
        liveRecognition.PropertyChanged -= LiveRecognition_PropertyChanged;

        // Deactivates the Audio SDK under the lock, waiting at most DisposeTimeout.
        var releaseTask = Task.Run(() =>
        {
            lock (syncRoot)
            {
                // The flag is set under the lock, so tasks queued later for device events, LED
                // updates or activation return without touching the SDK.
                isDisposed = true;
                TryDeactivate();
            }
        });

        // Dispose blocks for at most DisposeTimeout. If the lock is held longer, disposal returns
        // while deactivation is still pending.
        if (!releaseTask.Wait(DisposeTimeout))
            logger.LogWarning("Timed out deactivating the Olympus Audio SDK");
    }

    #endregion
}
