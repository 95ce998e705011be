/*
 * Handles unhandled exceptions from the WPF dispatcher, the AppDomain and unobserved tasks by
 * showing a message box. The message gives the assembly version, the exception message and the
 * full exception text.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Mibevex.Sun.CrashReport.Logic
{
    class UnhandledExceptionsHandler
    {
        public void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowError(sender, e.Exception);
        }
        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so ex can be null; the message then shows
            // empty text for the exception.
            var ex = e.ExceptionObject as Exception;
            ShowError(sender, ex);
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            ShowError(sender, e.Exception);
        }

        private void ShowError(object sender, Exception exception)
        {
            // The AppDomain and task scheduler events can fire on other threads, so the message
            // box is shown through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
                  {
                      var version = System.Reflection.Assembly.GetExecutingAssembly()?.GetName()?.Version;
                      var message = "An unhandled exception has occoured in the Crash Reporter, please contact Mibevex ApS, and show them this error message." +
                                       Environment.NewLine + Environment.NewLine +
                                       $"Version: {version}" + Environment.NewLine +
                                       $"Message: {exception?.Message}" + Environment.NewLine +
                                       $"{exception}";
                      MessageBox.Show(message, "Unhandled exception", MessageBoxButton.OK, MessageBoxImage.Error);
                  });
        }

    }
}
