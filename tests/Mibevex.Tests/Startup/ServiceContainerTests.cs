using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.SunWin.Init;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Mibevex.Tests.Startup;

public class ServiceContainerTests : IDisposable
{
    /// <summary>
    /// The assemblies of the Windows desktop framework, which the tests don't load: a service that
    /// needs one of them (a window, a dispatcher, UI Automation) can't be made here.
    /// </summary>
    private static readonly string[] DesktopAssemblies =
    [
        "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml", "System.Windows.Forms",
        "System.Windows.Forms.Primitives", "System.Drawing.Common", "UIAutomationClient", "UIAutomationTypes", "ReachFramework",
    ];

    private readonly string workfolder = Path.Combine(Path.GetTempPath(), "mibevex-container-" + Guid.NewGuid().ToString("N"));
    private ServiceProvider? provider;

    public void Dispose()
    {
        try
        {
            provider?.Dispose();
        }
        catch (Exception exception) when (TouchesDesktop(exception))
        {
        }
        if (Directory.Exists(workfolder))
            Directory.Delete(workfolder, true);
    }

    /// <summary>
    /// Startup.Start's container: its own registrations, the settings and ConfigDependencyInjection's;
    /// the speechbar (a window) is left out.
    /// </summary>
    private ServiceCollection BuildAsStartupDoes(ApplicationInformation applicationInformation)
    {
        IConfigurationRoot configuration = ConfigConfigurations.SetupConfiguration([]);
        var crashReportPaths = new CrashReportPaths
        {
            HistoryFolder = Path.Combine(workfolder, "CrashReports", "History"),
            SendQueueFolder = Path.Combine(workfolder, "CrashReports", "Queue"),
            LogFolder = Path.Combine(workfolder, "Log"),
            LogFile = Path.Combine(workfolder, "Log", "log.txt"),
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

    private ApplicationInformation PrepareWorkfolder()
    {
        var applicationInformation = ApplicationSettingsTests.ApplicationInformationIn(workfolder);
        // The exe folder holds the IAccessible2 proxies, which the container setup copies to the work folder.
        applicationInformation.ExeDirectory = Path.Combine(workfolder, "exe");
        Directory.CreateDirectory(applicationInformation.ExeDirectory);
        File.WriteAllBytes(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy32.dll"), []);
        File.WriteAllBytes(Path.Combine(applicationInformation.ExeDirectory, "IAccessible2Proxy64.dll"), []);
        return applicationInformation;
    }

    private static bool TouchesDesktop(Exception? exception)
    {
        for (; exception != null; exception = exception.InnerException)
        {
            var message = exception.Message;
            // Windows-only parts (Win32, the Java Access Bridge) say so.
            if (exception is PlatformNotSupportedException or DllNotFoundException)
                return true;
            if ((exception is FileNotFoundException or FileLoadException or TypeLoadException)
                && DesktopAssemblies.Any(name => message.Contains(name + ",") || message.Contains("'" + name + "'")))
                return true;
            if (exception is AggregateException aggregate && aggregate.InnerExceptions.Any(TouchesDesktop))
                return true;
        }
        return false;
    }

    [Fact]
    public void Every_registered_service_that_needs_no_desktop_window_resolves()
    {
        var applicationInformation = PrepareWorkfolder();
        var services = BuildAsStartupDoes(applicationInformation);
        provider = services.BuildServiceProvider();

        var resolved = new List<Type>();
        var desktopBound = new List<Type>();
        var failures = new List<string>();
        foreach (var serviceType in services.Select(descriptor => descriptor.ServiceType).Where(type => !type.IsGenericTypeDefinition).Distinct())
        {
            try
            {
                Assert.NotNull(provider.GetService(serviceType));
                resolved.Add(serviceType);
            }
            catch (Exception exception) when (TouchesDesktop(exception))
            {
                desktopBound.Add(serviceType);
            }
            catch (Exception exception)
            {
                failures.Add($"{serviceType}: {exception}");
            }
        }

        Assert.True(failures.Count == 0, string.Join(Environment.NewLine + Environment.NewLine, failures));
        Assert.Contains(typeof(Mibevex.SunWin.Logic.OnlineService.OnlineClient), resolved);
        Assert.Contains(typeof(Mibevex.Master.ApiClient.IMasterClient), resolved);
        Assert.Contains(typeof(Mibevex.DictionaryBackend.ApiClient.IDictionaryBackendClient), resolved);
        Assert.Contains(typeof(RecognizerModelManager), resolved);
        Assert.Contains(typeof(Mibevex.SunWin.Logic.Service.SpeechCommands.SpeechCommandsService), resolved);
        Assert.Contains(typeof(Mibevex.SunWin.Logic.LocalInference.LocalInferenceManager), resolved);
        Assert.Contains(typeof(CrashReportSender), resolved);
        // Everything behind the text-box readers waits for the UI thread's dispatcher.
        Assert.Contains(typeof(Mibevex.Sun.TextBoxReader.TextReaderController), desktopBound);
    }
}
