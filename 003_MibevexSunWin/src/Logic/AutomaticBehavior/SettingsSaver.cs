/*
 * Keeps the user settings file in step with live application state. The constructor subscribes to
 * change events on the user information, text transfer, online client, hotkey handler, model
 * manager, wake-up word recognizer and dedicated transfer objects. Each relevant change copies the
 * new value into the shared StoredUserSettings instance and calls Save, which rewrites the whole
 * file as indented JSON under a named GlobalMutex. Property names a handler does not check are
 * ignored. There is no batching, so every qualifying change costs one full file write, and changes
 * made before this object is constructed are not saved.
 */
using System.IO;
using System.ComponentModel;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Newtonsoft.Json;
using WK.Libraries.HotkeyListenerNS;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Monitors if user settings (user choices) changed, and then it saves.
/// </summary>
public class SettingsSaver
{
    private readonly UserInformation userInformation;
    private readonly HotKeysHandler shortcutHandler;
    private readonly ITextTransferService textTransferService;
    private readonly ApplicationInformation applicationInformation;
    private readonly WakeUpWordRecognizer wakeUpWordRecognizer;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly DedicatedApplicationTransfer dedicatedApplicationTransfer;
    private readonly OnlineClient onlineClient;
    private GlobalMutex globalMutex;
    /// <summary>
    /// Mutated in place by every handler, so the file always holds the latest value of every field,
    /// not just the one that changed.
    /// </summary>
    private StoredUserSettings storedSettings;

    public SettingsSaver(
        UserInformation userInformation,
        HotKeysHandler shortcutHandler,
        ITextTransferService textTransferService,
        ApplicationInformation applicationInformation,
        StoredUserSettings userSettings,
        WakeUpWordRecognizer wakeUpWordRecognizer,
        RecognizerModelManager recognizerModelManager,
        DedicatedApplicationTransfer dedicatedApplicationTransfer,
        OnlineClient onlineClient)
    {
        this.userInformation = userInformation;
        this.shortcutHandler = shortcutHandler;
        this.textTransferService = textTransferService;
        this.applicationInformation = applicationInformation;
        this.storedSettings = userSettings;
        this.wakeUpWordRecognizer = wakeUpWordRecognizer;
        this.recognizerModelManager = recognizerModelManager;
        this.dedicatedApplicationTransfer = dedicatedApplicationTransfer;
        this.onlineClient = onlineClient;

        // The mutex name joins the application name and the settings file name, e.g. "App" and a
        // path ending in user.json give "App_user.json".
        globalMutex = new GlobalMutex(applicationInformation.ApplicationName + "_" + Path.GetFileName(applicationInformation.UserSettingsFile));

        // Listen to changes
        this.userInformation.PropertyChanged += UserInformation_PropertyChanged;
        this.textTransferService.PropertyChanged += TextTransferService_PropertyChanged;
        this.onlineClient.PropertyChanged += OnlineClient_PropertyChanged;

        // Both hotkey events share one handler, so a change to either list rewrites both.
        this.shortcutHandler.OnShorcutsChanged += ShortcutHandler_OnShorcutsChanged;
        this.shortcutHandler.OnTextFieldLockShortcutsChanged += ShortcutHandler_OnShorcutsChanged;

        this.recognizerModelManager.PropertyChanged += RecognizerModelManager_PropertyChanged;
        this.wakeUpWordRecognizer.PropertyChanged += WakeUpWordRecognizer_PropertyChanged;
        this.dedicatedApplicationTransfer.PropertyChanged += DedicatedApplicationTransfer_PropertyChanged;
    }

    private void DedicatedApplicationTransfer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(dedicatedApplicationTransfer.EnableWordTransfer))
        {
            storedSettings.EnableDedicatedWordTransfer = dedicatedApplicationTransfer.EnableWordTransfer;
            Save();
        }
    }

    private void WakeUpWordRecognizer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(wakeUpWordRecognizer.IsEnabled))
        {
            storedSettings.EnableWakeUpWord = wakeUpWordRecognizer.IsEnabled;
            Save();
        }
    }

    private void RecognizerModelManager_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // If the new model is different, save.
        if (recognizerModelManager.SelectedLiveRecognizerModel != null && e.PropertyName == nameof(recognizerModelManager.SelectedLiveRecognizerModel))
        {
            storedSettings.RecognizerModelId = recognizerModelManager.SelectedLiveRecognizerModel.Id;
            storedSettings.RecognizerModelName = recognizerModelManager.SelectedLiveRecognizerModel.Name;
            Save();
        }
    }

    private void ShortcutHandler_OnShorcutsChanged(object? sender, EventArgs e)
    {
        // Save the shortcuts
        var shortcuts = shortcutHandler.Hotkeys.Select(h => shortcutHandler.Convert(h)).Where(h => !string.IsNullOrWhiteSpace(h)).ToList();
        storedSettings.Hotkeys = shortcuts;

        // Save the text field lock shortcuts
        storedSettings.TextFieldLockHotkeys = shortcutHandler.TextFieldLockHotkeys.Select(h => shortcutHandler.Convert(h)).Where(h => !string.IsNullOrWhiteSpace(h)).ToList();
        Save();
    }

    private void OnlineClient_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Save the authentication token.
        if (e.PropertyName == nameof(onlineClient.AuthenticationToken))
        {
            // The token is serialized to JSON first and only the encrypted string is stored; a
            // null token serializes to the text "null" and is encrypted like any other value.
            var serializedAuthenticationToken = JsonConvert.SerializeObject(onlineClient.AuthenticationToken);
            storedSettings.EncryptedAuthenticationToken = EncryptionService.Encrypt(serializedAuthenticationToken);
            Save();
        }
    }

    private void TextTransferService_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(textTransferService.DictationBoxBehavior))
        {
            storedSettings.DictationBoxBehavior = textTransferService.DictationBoxBehavior;
            Save();
        }
        else if (e.PropertyName == nameof(textTransferService.TextTransferType))
        {
            storedSettings.TextTransferType = textTransferService.TextTransferType;
            Save();
        }
    }

    /// <summary>
    /// Writing a value here also turns nullable stored flags such as EnableOlympus from null into a
    /// concrete value, so the startup defaults no longer apply after the first save.
    /// </summary>
    private void UserInformation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(userInformation.IsWindowTopmost))
        {
            storedSettings.IsWindowTopmost = userInformation.IsWindowTopmost;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.LiveRecognitionStoppingType))
        {
            storedSettings.LiveRecognitionStoppingType = userInformation.LiveRecognitionStoppingType;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.AutoAddNewLineAfterTextTransfer))
        {
            storedSettings.AutoAddNewLineAfterTextTransfer = userInformation.AutoAddNewLineAfterTextTransfer;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.DisplayLanguage))
        {
            storedSettings.DisplayLanguage = userInformation.DisplayLanguage;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.EnablePhilipsSpeechMike))
        {
            storedSettings.EnablePhilipsSpeechMike = userInformation.EnablePhilipsSpeechMike;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.EnableOlympus))
        {
            storedSettings.EnableOlympus = userInformation.EnableOlympus;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.EnableGrundig))
        {
            storedSettings.EnableGrundig = userInformation.EnableGrundig;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.EnableDictaphonePushToTalk))
        {
            storedSettings.EnableDictaphonePushToTalk = userInformation.EnableDictaphonePushToTalk;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.EnableSpeechCommandPopupNotification))
        {
            storedSettings.EnableSpeechCommandPopupNotification = userInformation.EnableSpeechCommandPopupNotification;
            Save();
        }
        else if (e.PropertyName == nameof(userInformation.SelectedMicrophone))
        {
            // Clearing first means deselecting the microphone removes it from the file; a
            // selection is copied field by field into a UserMicrophone rather than stored as the
            // device object.
            storedSettings.Microphone = null;
            if (userInformation.SelectedMicrophone != null)
            {
                storedSettings.Microphone = new UserMicrophone()
                {
                    DeviceFriendlyName = userInformation.SelectedMicrophone.DeviceFriendlyName,
                    FriendlyName = userInformation.SelectedMicrophone.FriendlyName,
                    ManufacturerGuid = userInformation.SelectedMicrophone.ManufacturerGuid,
                    NameGuid = userInformation.SelectedMicrophone.NameGuid,
                    ProductGuid = userInformation.SelectedMicrophone.ProductGuid,
                    ProductName = userInformation.SelectedMicrophone.ProductName
                };
            }

            Save();
        }
    }

    /// <summary>
    /// Stamps the current application version, serializes before taking the mutex so the lock
    /// covers only the file work, creates the work folder if needed and overwrites the file; write
    /// errors are not caught, so they surface in whichever event raised the change.
    /// </summary>
    private void Save()
    {
        storedSettings.SettingsApplicationVersion = applicationInformation.Version;

        var jsonSettings = JsonConvert.SerializeObject(storedSettings, Formatting.Indented)!;
        globalMutex.Execute(() =>
        {
            if (!Directory.Exists(applicationInformation.Workfolder))
            {
                Directory.CreateDirectory(applicationInformation.Workfolder);
            }
            File.WriteAllText(applicationInformation.UserSettingsFile, jsonSettings);
        });
    }
}
