/*
 * Wires up application startup. One UnhandledExceptionsHandler is subscribed to the dispatcher,
 * AppDomain and unobserved-task exception events before any other work runs. Per-monitor DPI
 * awareness is then set, and the startup arguments are handed to Startup.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Mibevex.Sun.CrashReport.Logic;

namespace Mibevex.Sun.CrashReport;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    private void App_OnStartup(object sender, StartupEventArgs e)
    {
        var unhandledExceptionsHandler = new UnhandledExceptionsHandler();
        Current.DispatcherUnhandledException += unhandledExceptionsHandler.Current_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += unhandledExceptionsHandler.CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += unhandledExceptionsHandler.TaskScheduler_UnobservedTaskException;

        // This is set before Startup.Start creates and shows any window.
        System.Windows.Forms.Application.SetHighDpiMode(System.Windows.Forms.HighDpiMode.PerMonitorV2);

        var startup = new Startup();
        startup.Start(e);
    }
}
