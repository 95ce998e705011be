using System;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.SunWin.Logic.AutomaticBehavior;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.View;

namespace Mibevex.SunWin;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    /// <summary>
    /// Handlers are attached before anything else so that exceptions thrown during Startup.Start
    /// are caught too. The speechbar shows at once with a placeholder view model; Startup.Start
    /// runs off the UI thread and sets the real one when the services are ready.
    /// </summary>
    private void App_OnStartup(object sender, StartupEventArgs e)
    {
        var unhandledExceptionsHandler = new UnhandledExceptionsHandler();
        Current.DispatcherUnhandledException += unhandledExceptionsHandler.Current_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += unhandledExceptionsHandler.CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += unhandledExceptionsHandler.TaskScheduler_UnobservedTaskException;

        System.Windows.Forms.Application.SetHighDpiMode(System.Windows.Forms.HighDpiMode.PerMonitorV2);

        var speechbar = new Speechbar { DataContext = new LoadingSpeechbarViewModel() };
        MainWindow = speechbar;
        speechbar.Show();

        Task.Run(() => Mibevex.SunWin.Startup.Start(e.Args, speechbar, unhandledExceptionsHandler))
            .ContinueWith(task => unhandledExceptionsHandler.OnException(this, task.Exception!), TaskContinuationOptions.OnlyOnFaulted);
    }
}
