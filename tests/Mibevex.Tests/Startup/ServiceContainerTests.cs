using Mibevex.Sun.CrashReport.Logic;
using Mibevex.SunWin.Logic.Service;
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
        var services = ClientContainer.BuildAsStartupDoes(ClientContainer.PrepareWorkfolder(workfolder));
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
