using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Init;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mibevex.Tests.Startup;

public class ApplicationSettingsTests : IDisposable
{
    private readonly string workfolder = Path.Combine(Path.GetTempPath(), "mibevex-settings-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(workfolder))
            Directory.Delete(workfolder, true);
    }

    internal static ApplicationInformation ApplicationInformationIn(string workfolder) => new ApplicationInformation
    {
        ApplicationName = "Mibevex.Tests." + Guid.NewGuid().ToString("N"),
        Version = new Version(5, 7, 1, 0),
        Workfolder = workfolder,
        ExeDirectory = AppContext.BaseDirectory,
        UserSettingsFile = Path.Combine(workfolder, "Settings.json"),
        PersonalRecognizerModelsFolder = Path.Combine(workfolder, "Models"),
        RecognizerModelsFolder = Path.Combine(AppContext.BaseDirectory, "Models"),
        LocalInferenceFolder = Path.Combine(workfolder, "LocalInference"),
        IAccessible2ProxyFolder = Path.Combine(workfolder, "IAccessible2Proxy"),
        OfflineSpeechCommandsFile = Path.Combine(workfolder, "offline_speech_commands.json"),
        CommandsFile = Path.Combine(AppContext.BaseDirectory, "Commands.json"),
    };

    [Fact]
    public void An_old_settings_file_is_migrated_and_registered_with_the_shipped_configuration()
    {
        Directory.CreateDirectory(workfolder);
        var applicationInformation = ApplicationInformationIn(workfolder);
        // Written by an older client: no version stamp, the plain token and the SpeechMike push-to-talk flag.
        File.WriteAllText(applicationInformation.UserSettingsFile, """
            {
              "DictationBoxBehavior": 3,
              "TextTransferType": 1,
              "AuthenticationToken": { "access_token": "access-1", "refresh_token": "refresh-1", "token_type": "Bearer" },
              "IsWindowTopmost": false,
              "Hotkeys": [ "Control + Shift + X" ],
              "EnablePhilipsSpeechMikePushToTalk": true,
              "DisplayLanguage": "en-GB"
            }
            """);

        var configuration = ConfigConfigurations.SetupConfiguration([]);
        var services = new ServiceCollection();
        ConfigApplicationSettings.SetupSettings(configuration, applicationInformation, services, NullLogger.Instance);
        using var provider = services.BuildServiceProvider();

        var stored = provider.GetRequiredService<StoredUserSettings>();
        Assert.Equal(DictationBoxBehavior.AlwaysShow, stored.DictationBoxBehavior);
        Assert.Equal(new[] { "Control + Shift + X" }, stored.Hotkeys);
        Assert.True(stored.EnableDictaphonePushToTalk);
#pragma warning disable CS0618
        Assert.Null(stored.EnablePhilipsSpeechMikePushToTalk);
        Assert.Null(stored.AuthenticationToken);
#pragma warning restore CS0618
        Assert.DoesNotContain("access-1", stored.EncryptedAuthenticationToken);
        var token = JsonConvert.DeserializeObject<SunAuthenticationToken>(EncryptionService.Decrypt(stored.EncryptedAuthenticationToken!))!;
        Assert.Equal(("access-1", "refresh-1"), (token.AccessToken, token.RefreshToken));

        var user = provider.GetRequiredService<UserInformation>();
        Assert.False(user.IsWindowTopmost);
        Assert.True(user.EnableDictaphonePushToTalk);
        Assert.Equal("en-GB", user.DisplayLanguage);
        Assert.False(user.OfflineMode);

        // The shipped appsettings.json points the client at the stand-in server.
        Assert.Equal("127.0.0.1:5080", provider.GetRequiredService<ConnectionSettings>().Server);
        Assert.Equal("http://127.0.0.1:5080/DictionaryApi/", provider.GetRequiredService<DictionaryBackendConnection>().Url);
        Assert.Equal(5100, provider.GetRequiredService<LocalInferenceSettings>().FirstPort);
        Assert.NotNull(provider.GetRequiredService<LocalRecognizerSettings>());
        Assert.True(provider.GetRequiredService<DefaultApplicationSettings>().EnableSpeechCommandPopupNotification);

        // A change of a user setting is written back, in the migrated form and stamped with the version.
        _ = new SettingsSaver(user, Unconstructed<HotKeysHandler>(), Unconstructed<TextTransferService>(), applicationInformation, stored,
            Unconstructed<WakeUpWordRecognizer>(), Unconstructed<RecognizerModelManager>(), Unconstructed<DedicatedApplicationTransfer>(), Unconstructed<OnlineClient>());
        user.IsWindowTopmost = true;

        var written = JObject.Parse(File.ReadAllText(applicationInformation.UserSettingsFile));
        Assert.True((bool)written["IsWindowTopmost"]!);
        Assert.Equal(JTokenType.Null, written["AuthenticationToken"]!.Type);
        Assert.Equal(JTokenType.Null, written["EnablePhilipsSpeechMikePushToTalk"]!.Type);
        Assert.Equal("5.7.1.0", (string)written["SettingsApplicationVersion"]!);
        var reread = new SettingsReader(applicationInformation.UserSettingsFile, NullLogger.Instance).Read(new DefaultApplicationSettings(), applicationInformation);
        Assert.True(reread.IsWindowTopmost);
        Assert.True(reread.EnableDictaphonePushToTalk);
        Assert.Equal("access-1", JsonConvert.DeserializeObject<SunAuthenticationToken>(EncryptionService.Decrypt(reread.EncryptedAuthenticationToken!))!.AccessToken);
    }

    /// <summary>
    /// The services SettingsSaver listens to need the Windows desktop to be built (hotkeys, the
    /// dispatcher, the text-box readers); their events are all the saver uses.
    /// </summary>
    private static T Unconstructed<T>() => (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));

    [Fact]
    public void Without_a_settings_file_the_defaults_are_used_and_an_unreadable_one_is_ignored()
    {
        Directory.CreateDirectory(workfolder);
        var applicationInformation = ApplicationInformationIn(workfolder);
        var defaults = new DefaultApplicationSettings
        {
            IsWindowTopmost = true,
            DefaultDictationBoxBehavior = DictationBoxBehavior.SafeTextFormat,
            DefaultTextTransferType = TextTransferType.KeyboardBuffer,
        };
        var reader = new SettingsReader(applicationInformation.UserSettingsFile, NullLogger.Instance);

        var first = reader.Read(defaults, applicationInformation);
        Assert.Equal(DictationBoxBehavior.SafeTextFormat, first.DictationBoxBehavior);
        Assert.Equal(TextTransferType.KeyboardBuffer, first.TextTransferType);
        Assert.True(first.IsWindowTopmost);
        Assert.Equal(new[] { "Control + Space" }, first.Hotkeys);

        File.WriteAllText(applicationInformation.UserSettingsFile, "{ not json");
        Assert.Equal(new[] { "Control + Space" }, reader.Read(defaults, applicationInformation).Hotkeys);
    }
}
