/*
 * Reads the application's configuration and the user's stored settings, and registers the
 * resulting objects as singletons in the service collection. The Connection, Default,
 * DictionaryBackendUrl and LocalRecognizer sections are required, and a missing or unbindable one
 * throws. LocalInference is optional, and the two mode flags are read as false when absent. Stored
 * user settings are loaded through SettingsReader with the Default section as fallback, then
 * merged into a UserInformation instance. Call it before the service provider is built, or these
 * registrations will not be part of it.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Init;

public class ConfigApplicationSettings
{
    public static void SetupSettings(IConfigurationRoot configuration, ApplicationInformation applicationInformation, ServiceCollection services, ILogger logger)
    {
        // GetRequiredSection throws when the section does not exist; the trailing throw covers a
        // section that exists but binds to null.
        ConnectionSettings connectionSettings = configuration.GetRequiredSection("Connection").Get<ConnectionSettings>() ?? throw new Exception("Failed to read the configuration 'Connection'");
        DefaultApplicationSettings defaultApplicationSettings = configuration.GetRequiredSection("Default").Get<DefaultApplicationSettings>() ?? throw new Exception("Failed to read the configuration 'Default'");
        var dictionaryBackendUrl = configuration.GetRequiredSection("DictionaryBackendUrl").Get<string>() ?? throw new Exception("Failed to read the configuration 'DictionaryBackendUrl'");

        // GetValue<bool> yields false when the key is missing, so both modes are off unless
        // configured.
        var enableDevelopmentMode = configuration.GetValue<bool>("EnableDevelopmentMode");
        var enableOfflineMode = configuration.GetValue<bool>("EnableOfflineMode");

        logger.LogInformation("ConnectionSettings: {@connectionSettings}", connectionSettings);
        logger.LogInformation("dictionaryBackendUrl: {@dictionaryBackendUrl}", dictionaryBackendUrl);
        logger.LogInformation("DefaultApplicationSettings: {@defaultApplicationSettings}", defaultApplicationSettings);
        logger.LogInformation("EnableDevelopmentMode: {@enableDevelopmentMode}", enableDevelopmentMode);
        logger.LogInformation("EnableOfflineMode: {@offlineMode}", enableOfflineMode);

        ActiveSpeechCommands activeSpeechCommands = new ActiveSpeechCommands();

        logger.LogInformation("Reads existing user settings from: " + applicationInformation.UserSettingsFile);
        var storedSettingsReader = new SettingsReader(applicationInformation.UserSettingsFile, logger);
        // The Default section is passed in so the reader can fill in values the file lacks; it is
        // read before the LocalRecognizer section, so a bad settings file is reported first.
        var storedSettings = storedSettingsReader.Read(defaultApplicationSettings, applicationInformation);
        logger.LogInformation("User Settings: {@userSettings}", storedSettings);

        // Nullable stored flags are resolved here: the popup notification falls back to the
        // Default section, the three dictaphone brands default to on and push-to-talk defaults to
        // off.
        UserInformation userInformation = new UserInformation()
        {
            IsWindowTopmost = storedSettings.IsWindowTopmost,

            LiveRecognitionStoppingType = storedSettings.LiveRecognitionStoppingType,

            AutoAddNewLineAfterTextTransfer = storedSettings.AutoAddNewLineAfterTextTransfer,

            EnableSpeechCommandPopupNotification = storedSettings.EnableSpeechCommandPopupNotification ?? defaultApplicationSettings.EnableSpeechCommandPopupNotification,

            EnablePhilipsSpeechMike = storedSettings.EnablePhilipsSpeechMike ?? true,

            EnableOlympus = storedSettings.EnableOlympus ?? true,

            EnableGrundig = storedSettings.EnableGrundig ?? true,
            
            EnableDictaphonePushToTalk = storedSettings.EnableDictaphonePushToTalk ?? false,

            SelectedMicrophone = storedSettings.Microphone == null ? null : new DummyAudioInput(
                friendlyName: storedSettings.Microphone.FriendlyName ?? "",
                deviceFriendlyName: storedSettings.Microphone.DeviceFriendlyName ?? "",
                productName: storedSettings.Microphone.ProductName ?? "",
                productGuid: storedSettings.Microphone.ProductGuid,
                nameGuid: storedSettings.Microphone.NameGuid,
                manufacturerGuid: storedSettings.Microphone.ManufacturerGuid),

            DevelopmentMode = enableDevelopmentMode,

            OfflineMode = enableOfflineMode,

            DisplayLanguage = storedSettings.DisplayLanguage,
        };

        var localRecognizerSettings = configuration.GetRequiredSection("LocalRecognizer").Get<LocalRecognizerSettings>() ?? throw new Exception("Failed to read the configuration 'LocalRecognizer'");


        // GetSection does not throw on a missing section, and Get then returns null, so a default
        // LocalInferenceSettings is used instead.
        var localInferenceSettings = configuration.GetSection("LocalInference").Get<LocalInferenceSettings>() ?? new LocalInferenceSettings();
        logger.LogInformation("LocalInferenceSettings: {@localInferenceSettings}", localInferenceSettings);

        // Each registration hands over this exact instance, so every consumer that resolves one of
        // these types shares the same object and sees changes made to it.
        services.AddSingleton(localInferenceSettings);
        services.AddSingleton<DictionaryBackendConnection>(new DictionaryBackendConnection() { Url = dictionaryBackendUrl });
        services.AddSingleton<ConnectionSettings>(connectionSettings);
        services.AddSingleton<ActiveSpeechCommands>(activeSpeechCommands);
        services.AddSingleton<UserInformation>(userInformation);
        services.AddSingleton<DefaultApplicationSettings>(defaultApplicationSettings);
        services.AddSingleton<StoredUserSettings>(storedSettings);
        services.AddSingleton<LocalRecognizerSettings>(localRecognizerSettings);
    }
}
