using System.Runtime.CompilerServices;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.SunWin.Init;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Command.MouseGrid;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Mibevex.Tests.Startup;

/// <summary>
/// Startup.Start's container: its own registrations, the settings and ConfigDependencyInjection's,
/// with the work folder under the given folder; the speechbar (a window) is left out.
/// </summary>
internal static class ClientContainer
{
    public static ApplicationInformation PrepareWorkfolder(string workfolder)
    {
        var applicationInformation = ApplicationSettingsTests.ApplicationInformationIn(workfolder);
        // The exe folder holds the IAccessible2 proxies, which the container setup copies to the work folder.
        applicationInformation.ExeDirectory = Path.Combine(workfolder, "exe");
        Directory.CreateDirectory(applicationInformation.ExeDirectory);
        File.WriteAllBytes(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy32.dll"), []);
        File.WriteAllBytes(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy64.dll"), []);
        return applicationInformation;
    }

    /// <param name="args">The command line, e.g. "--Connection:Server=127.0.0.1:5080".</param>
    public static ServiceCollection BuildAsStartupDoes(ApplicationInformation applicationInformation, params string[] args)
    {
        IConfigurationRoot configuration = ConfigConfigurations.SetupConfiguration(args);
        var crashReportPaths = new CrashReportPaths
        {
            HistoryFolder = Path.Combine(applicationInformation.Workfolder, "CrashReports", "History"),
            SendQueueFolder = Path.Combine(applicationInformation.Workfolder, "CrashReports", "Queue"),
            LogFolder = Path.Combine(applicationInformation.Workfolder, "Log"),
            LogFile = Path.Combine(applicationInformation.Workfolder, "Log", "log.txt"),
        };
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddSingleton(new UnhandledExceptionsHandler());
        services.AddSingleton(applicationInformation);
        services.AddSingleton(crashReportPaths);
        services.AddSingleton(new FolderCleanupConfiguration { Enable = true, Folders = [crashReportPaths.LogFolder], MaxAge = TimeSpan.FromDays(31), SearchPattern = "*" });
        services.AddSingleton<PeriodicallyUpdateAvailableModels>();
        services.AddSingleton<UpdateAvailableModelsWhenRecognizerStops>();
        services.AddSingleton<PhilipsSpeechMikeHotKeyListener>();
        services.AddSingleton<OlympusHotKeyListener>();
        services.AddSingleton<GrundigHotKeyListener>();
        services.AddLogging();

        ConfigApplicationSettings.SetupSettings(configuration, applicationInformation, services, Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance);
        return ConfigDependencyInjection.SetupServiceProvider(services, applicationInformation);
    }

    /// <summary>
    /// Commands the container can't build here: they reach a window, the mouse grid or the
    /// text-box readers.
    /// </summary>
    private static readonly Type[] DesktopCommands =
    [
        typeof(StopRecognizerCommand), typeof(MinimizeWindowCommand), typeof(MinimizeSpeechbarCommand), typeof(RestoreSpeechbarCommand),
        typeof(CloseDictationBoxCommand), typeof(OpenSettingsCommand), typeof(ShowMouseGridCommand), typeof(CloseMouseGridCommand),
        typeof(UndoSelectionMouseGridCommand), typeof(SelectMouseGridNumberCommand), typeof(ClickOnMouseGridCommand),
        typeof(ToggleBoldCommand), typeof(ToggleItalicCommand), typeof(LockRecognitionsToWindowCommand), typeof(UnlockRecognitionsToWindowCommand),
    ];

    /// <summary>
    /// The desktop left out: the windows the client opens on connecting and logging in (an update
    /// offer, the microphone check, the privacy policies) can't open here, nor be closed on
    /// disposal, so their commands are replaced by ones that open nothing; the commands the
    /// container can't build are put in unconstructed.
    /// </summary>
    public static void StandInForTheDesktop(ServiceCollection services)
    {
        services.AddSingleton<OpenMicrophoneCheckCommand>(new MicrophoneCheckWindow());
        services.AddSingleton<OpenPrivacyPolicyCommand>(new PrivacyPolicyWindow());
        services.AddSingleton<IUpdateAvailableUserInterface>(new UpdateWindow());
        foreach (var type in DesktopCommands)
        {
            services.AddTransient(type, _ => RuntimeHelpers.GetUninitializedObject(type));
        }
    }

    /// <summary>
    /// Startup's next step: the built-in speech commands from Commands.json, with the transfer
    /// command Startup makes over its text transfer unconstructed.
    /// </summary>
    public static ServiceProvider InitializeBuiltInSpeechCommands(this ServiceProvider provider)
    {
        provider.GetRequiredService<SpeechCommandsLoader>().ForceTransferTextCommand = (TransferTextCommand)RuntimeHelpers.GetUninitializedObject(typeof(TransferTextCommand));
        provider.GetRequiredService<SpeechCommandsService>().InitializeBuiltInSpeechCommands();
        return provider;
    }

    private sealed class MicrophoneCheckWindow() : OpenMicrophoneCheckCommand(null!, null!, null!, null!)
    {
        public override void Execute(object parameter) { }
    }

    private sealed class PrivacyPolicyWindow() : OpenPrivacyPolicyCommand(null!, null!, null!, null!)
    {
        public override void Execute(object parameter) { }
    }

    private sealed class UpdateWindow : IUpdateAvailableUserInterface
    {
        public IProgress<float> DownloadProgress => throw new InvalidOperationException("No update was expected");
        public Task WaitForUserAcceptance(IEnumerable<WindowsClientUpdate> updates, bool isPerUserInstallation, Version fromVersion) => throw new InvalidOperationException("No update was expected");
        public CancellationToken GetUserRejectToken() => default;
        public void Close() { }
        public void Dispose() { }
    }
}
