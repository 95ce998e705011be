/*
 * Opens a single microphone check window, or brings the existing one to the front, always on the
 * WPF dispatcher thread. The window and its MicrophoneCheckViewModel are created together, and the
 * Closing handler disposes the view model and clears the reference so the next Execute builds
 * fresh ones. Dispose closes the window, which raises that same Closing handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class OpenMicrophoneCheckCommand : BaseCommand, IDisposable
    {
        private UserInformation userInformation;
        private ApplicationInformation appInfo;
        private readonly ILogger<OpenMicrophoneCheckCommand> logger;
        private readonly ILogger<MicrophoneCheckViewModel> viewModelLogger;
        /// <summary>
        /// Holds the single open window, or null when none is open. Only the Closing handler sets
        /// it back to null.
        /// </summary>
        private MicrophoneCheckWindow currentWindow;

        public OpenMicrophoneCheckCommand(UserInformation userInformation, ApplicationInformation appInfo, ILogger<OpenMicrophoneCheckCommand> logger, ILogger<MicrophoneCheckViewModel> viewModelLogger)
        {
            this.userInformation = userInformation;
            this.appInfo = appInfo;
            this.logger = logger;
            this.viewModelLogger = viewModelLogger;
        }
        /// <summary>
        /// Assigned from outside after construction. Its value at the moment a new window is
        /// created is the one handed to that window's view model, so later assignments don't reach
        /// a window already open.
        /// </summary>
        public StopRecognizerCommand StopRecognizerCommand { get; set; }

        /// <summary>
        /// Dispatcher.Invoke runs Close on the UI thread. Closing the window fires
        /// CurrentWindow_Closing, which disposes the view model and nulls the field.
        /// </summary>
        public void Dispose()
        {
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
            logger.LogInformation("Executing command: Open Microphone Check Command");

            // Without an application or dispatcher, the null-conditional calls make the whole body
            // a no-op.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                if (currentWindow != null)
                {
                    // An existing window is only restored from minimized, so its view model and
                    // warning text stay as they were.
                    currentWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    currentWindow = new MicrophoneCheckWindow();
                    currentWindow.Closing += CurrentWindow_Closing;

                    // A parameter that isn't a string becomes a null warning message.
                    string warningMessage = parameter as string;

                    var microphoneCheckViewModel = new MicrophoneCheckViewModel(userInformation, appInfo.Workfolder, warningMessage, StopRecognizerCommand, viewModelLogger);

                    currentWindow.DataContext = microphoneCheckViewModel;

                    currentWindow.Show();
                }

                // Both branches end here, so a new window and a reused one are each activated and
                // made topmost.
                currentWindow.Activate();
                WindowUtility.MakeWindowTopMost(currentWindow.WindowHandlerPtr);
            });
        }

        /// <summary>
        /// Disposes the data context if it implements IDisposable and unsubscribes the handler,
        /// then clears the field. The next Execute therefore creates a new window instead of
        /// restoring a closed one.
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
