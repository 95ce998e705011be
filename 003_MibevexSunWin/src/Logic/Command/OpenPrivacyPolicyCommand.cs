/*
 * Shows a single privacy policy window, or restores and raises the one already open, always
 * through the WPF dispatcher. A new PrivacyPolicyViewModel is created with each new window. Its
 * download is started on the thread pool while the window is shown, and the Closing handler
 * disposes the view model and resets the reference. Dispose closes the window and so runs that
 * handler.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class OpenPrivacyPolicyCommand : BaseCommand, IDisposable
    {
        private readonly IMasterClient masterClient;
        private readonly UserInformation userInformation;
        private readonly ILogger<OpenPrivacyPolicyCommand> logger;
        private readonly ILogger<PrivacyPolicyViewModel> viewModelLogger;
        /// <summary>
        /// The window that is currently open, or null. CurrentWindow_Closing resets it so the next
        /// Execute opens a new one.
        /// </summary>
        private PrivacyPolicyWindow currentWindow;

        public OpenPrivacyPolicyCommand(IMasterClient masterClient, UserInformation userInformation, ILogger<OpenPrivacyPolicyCommand> logger, ILogger<PrivacyPolicyViewModel> viewModelLogger)
        {
            this.masterClient = masterClient;
            this.userInformation = userInformation;
            this.logger = logger;
            this.viewModelLogger = viewModelLogger;
        }

        public void Dispose()
        {
            // Invoke marshals Close onto the UI thread. Closing raises CurrentWindow_Closing,
            // which does the remaining cleanup.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if(currentWindow != null)
                {
                    currentWindow.Close();
                }
            });
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executing command: Open Privacy Policy Command");

            // If there is no Application or Dispatcher, nothing happens and no window is created.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (currentWindow != null)
                {
                    // Reusing the open window only restores it from minimized, and no new download
                    // is started.
                    currentWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    currentWindow = new PrivacyPolicyWindow();
                    currentWindow.Closing += CurrentWindow_Closing;

                    var privacyPolicyViewModel = new PrivacyPolicyViewModel(masterClient, userInformation, viewModelLogger);

                    // The download runs on the thread pool without being awaited, so the window is
                    // shown right away. The returned task is discarded, which means errors inside
                    // it don't reach Execute.
                    Task.Run(privacyPolicyViewModel.DownloadPrivacyPolícies);

                    currentWindow.DataContext = privacyPolicyViewModel;

                    currentWindow.Show();
                }

                // Applies to both new and reused windows: each is activated and forced topmost.
                currentWindow.Activate();
                WindowUtility.MakeWindowTopMost(currentWindow.WindowHandlerPtr);
            });
        }

        /// <summary>
        /// Disposes the view model if it is IDisposable and detaches this handler before the field
        /// is nulled. Without that reset, later executions would try to restore a closed window.
        /// </summary>
        private void CurrentWindow_Closing(object sender, CancelEventArgs e)
        {
            if (currentWindow != null)
            {
                (currentWindow.DataContext as IDisposable)?.Dispose();
                currentWindow.Closing -= CurrentWindow_Closing;
            }
            currentWindow = null;
        }
    }
}
