/*
 * Minimizes whichever window is in the foreground. The Speechbar is minimized through its own
 * Dispatcher, and any other window is sent a WM_SYSCOMMAND message with SC_MINIMIZE. Nothing
 * happens when no window is in the foreground.
 */
using System;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MinimizeWindowCommand : BaseCommand
    {
        private readonly ILogger<MinimizeWindowCommand> logger;
        private readonly Speechbar speechbar;

        /// <summary>
        /// Standard Win32 values: WM_SYSCOMMAND is the system-command message, and SC_MINIMIZE is
        /// its minimize request passed as wParam.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;

        private const long SC_MINIMIZE = 0xF020;

        public MinimizeWindowCommand(ILogger<MinimizeWindowCommand> logger, Speechbar speechbar)
        {
            this.logger = logger;
            this.speechbar = speechbar;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MinimizeWindowCommand");
            var handler = WindowUtility.GetForegroundWindow();

            // A zero handle means no foreground window was found.
            if (handler == IntPtr.Zero)
            {
                logger.LogInformation("No window in focus, will not do anything");
                return;
            }

            // The app's own window is recognized by its handle and minimized through its
            // Dispatcher rather than by a message.
            if (handler == speechbar.WindowHandlerPtr)
            {
                logger.LogInformation("Speechbar is in focus, will minimize the speechbar");
                try
                {
                    speechbar.Dispatcher.Invoke(() =>
                    {
                        speechbar.MinimizeSpeechBar();
                    });
                }
                catch (Exception exception)
                {
                    logger.LogWarning(exception, "Failed to minimize the Speechbar. This may occour because the Speechbar have been closed doing shutdown.");
                }
            } else
            {
                logger.LogInformation($"Window {handler} is in focus, will minimize send a minimize message to the window using SendMessage(...)");
                // The result of SendMessage is not checked, so a window that ignores the request
                // fails silently.
                WindowUtility.SendMessage(handler, WM_SYSCOMMAND, (IntPtr)SC_MINIMIZE, (IntPtr)0);
            }
        }
    }
}
