/*
 * Loads stored user settings from a JSON file. It falls back to built-in defaults when the file is
 * missing, deserializes to null or fails to deserialize. For a loaded file, Read fills null
 * options with defaults, moves a plain authentication token into its encrypted field and derives
 * the dictaphone push-to-talk flag from the Philips-specific flag. The adjusted object is
 * returned, not written back to disk here.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using Newtonsoft.Json;

using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service;

public class SettingsReader
{
    private readonly string settingsFile;
    private readonly ILogger logger;

    public SettingsReader(string settingsFile, ILogger logger)
    {
        this.settingsFile = settingsFile;
        this.logger = logger;
    }

    public StoredUserSettings Read(DefaultApplicationSettings defaultApplicationSettings, ApplicationInformation applicationInformation)
    {
        // Null here means there are no usable stored settings, and control falls through to the
        // defaults below.
        StoredUserSettings? existingUserSettings = GetExistingSettings(applicationInformation);
        if (existingUserSettings != null)
        {
            if (existingUserSettings.EnableDedicatedWordTransfer == null)
                existingUserSettings.EnableDedicatedWordTransfer = true;

            if (existingUserSettings.EnablePhilipsSpeechMike == null)
                existingUserSettings.EnablePhilipsSpeechMike = true;

            if (existingUserSettings.EnableOlympus == null)
                existingUserSettings.EnableOlympus = true;

            if (existingUserSettings.EnableGrundig == null)
                existingUserSettings.EnableGrundig = true;

            if (existingUserSettings.EnableSpeechCommandPopupNotification == null)
                existingUserSettings.EnableSpeechCommandPopupNotification = defaultApplicationSettings.EnableSpeechCommandPopupNotification;

            if (existingUserSettings.SettingsApplicationVersion == null)
                existingUserSettings.EnableSpeechCommandPopupNotification = defaultApplicationSettings.EnableSpeechCommandPopupNotification;

            // Remove plain text authenticationtoken from previous versions
            if (existingUserSettings.AuthenticationToken != null)
            {
                // The token object is serialized to JSON before encryption, so the encrypted field
                // holds encrypted JSON text rather than the bare token.
                string json = JsonConvert.SerializeObject(existingUserSettings.AuthenticationToken);
                existingUserSettings.EncryptedAuthenticationToken = EncryptionService.Encrypt(json);
                existingUserSettings.AuthenticationToken = null;
            }

            if (existingUserSettings.EnableDictaphonePushToTalk == null)
                existingUserSettings.EnableDictaphonePushToTalk = existingUserSettings.EnablePhilipsSpeechMikePushToTalk == true;
            existingUserSettings.EnablePhilipsSpeechMikePushToTalk = null;

            return existingUserSettings;
        }
        else
        {
            logger.LogInformation("No existing user settings found, it is the first time the user have started the application. Will use default user settings.");
        }

        // Defaults for a first start: no recognizer model (Guid.Empty), "Control + Space" as the
        // only hotkey, and every dictaphone brand enabled without push-to-talk.
        return new StoredUserSettings
        {
            RecognizerModelId = Guid.Empty,
            RecognizerModelName = null,
            EnableDedicatedWordTransfer = true,
            TextTransferType = defaultApplicationSettings.DefaultTextTransferType,
            DictationBoxBehavior = defaultApplicationSettings.DefaultDictationBoxBehavior,
            IsWindowTopmost = defaultApplicationSettings.IsWindowTopmost,
            LiveRecognitionStoppingType = LiveRecognitionStoppingType.StopImmediately,
            AutoAddNewLineAfterTextTransfer = false,
            EnableSpeechCommandPopupNotification = defaultApplicationSettings.EnableSpeechCommandPopupNotification,
            EnableWakeUpWord = true,
            Hotkeys = new() { "Control + Space" },
            EnablePhilipsSpeechMike = true,
            EnableOlympus = true,
            EnableGrundig = true,
            EnableDictaphonePushToTalk = false
        };
    }

    private StoredUserSettings? GetExistingSettings(ApplicationInformation applicationInformation)
    {
        if (File.Exists(settingsFile) == false)
        {
            return null;
        }

        // Only the file read runs inside the GlobalMutex, named from the application name and the
        // settings file name (for example "App_settings.json"). Deserialization runs after the
        // mutex is released.
        GlobalMutex mutex = new GlobalMutex(applicationInformation.ApplicationName + "_" + Path.GetFileName(settingsFile));
        string? settingsJson = null;
        mutex.Execute(() =>
        {
            settingsJson = File.ReadAllText(settingsFile);
        });

        try
        {
            if (settingsJson == null)
            {
                return null;
            }
            // A file holding the JSON literal null yields null here, so Read uses defaults just as
            // for a missing file.
            return JsonConvert.DeserializeObject<StoredUserSettings>(settingsJson);
        }
        catch (Exception e)
        {
            logger.LogError(e,
                $"Failed to deserialize the usersettings from file: {settingsFile}");
            return null; // Dont break the application, just ignore the settings and continue (by returning nothing)
        }
    }
}
