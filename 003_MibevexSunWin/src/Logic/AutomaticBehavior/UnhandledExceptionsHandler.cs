using Mibevex.Sun.CrashReport;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Windows;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Catches unhandled exceptions across the application.
/// Logs the exception and flushes the log, then reports the crash, or shows a message to the user when no reporter is set.
/// Only the first unhandled exception is handled.
/// </summary>
public class UnhandledExceptionsHandler
{
    public ApplicationInformation ApplicationInformation { get; set; }
    public ReportCrash Reporter { get; set; }
    public UserInformation UserInformation { get; set; }
    public OnlineClient InformationClient { get; set; }
    public ILogger<UnhandledExceptionsHandler> Logger { get; set; }

    /// <summary>
    /// Handles exceptions not handled on the UI dispatcher.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        HandleException(e.Exception);
    }

    private readonly object LockObject = new object();
    private bool IsCrashed = false;

    public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        var exception = e.ExceptionObject as Exception;
        if (exception != null)
        {
            HandleException(exception);
        }
    }

    public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        HandleException(e.Exception);
    }

    public void OnException(object sender, Exception e)
    {
        HandleException(e);
    }

    /// <summary>
    /// Can be called from several threads at once; the lock ensures only the first exception is
    /// handled and later ones are ignored.
    /// </summary>
    private void HandleException(Exception exception)
    {
        lock (LockObject)
        {
            if (IsCrashed) return;
            IsCrashed = true;
        }

        // Unwrap aggregeate exception 
        while (exception is AggregateException && exception.InnerException != null)
        {
            exception = exception.InnerException;
        }

        // Runs on the UI thread because the message box and shutdown need it; Invoke blocks the
        // calling thread until this finishes.
        Application.Current.Dispatcher.Invoke(() =>
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            var errorMessage =
                "An unhandled exception has occoured, please contact Mibevex ApS, and show them this error message."
                + Environment.NewLine + Environment.NewLine
                + $"Version: {version}" + Environment.NewLine
                + "Message: " + exception.Message + Environment.NewLine;

            Logger?.LogCritical(exception, "Fatal error occurred: " + errorMessage);

            // Flush the log.
            Log.CloseAndFlush();

            // Open a window.
            if (Reporter != null)
            {
                Reporter.Report(exception, InformationClient?.UserName, ApplicationInformation.Version);
                // Shuts down only after reporting; without a reporter the message box is shown and
                // the application keeps running.
                Application.Current?.Shutdown();
            }
            else
            {
                const string caption = "Unhandled exception";
                MessageBox.Show(errorMessage, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        });
    }
}
