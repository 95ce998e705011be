using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// Finds out which application the user means by waiting for them to click into it.
    /// </summary>
    public static class ApplicationIdentifier
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Waits until a window of another application comes to the foreground and returns its
        /// application, or null when the timeout passes first. Windows of this program are skipped.
        /// Cancelling throws OperationCanceledException.
        /// </summary>
        public static async Task<ApplicationWindowInfo?> WaitForApplicationInFocusAsync(TimeSpan timeout, CancellationToken cancellationToken)
        {
            uint ownProcessId = (uint)Environment.ProcessId;
            var stopwatch = Stopwatch.StartNew();

            while (stopwatch.Elapsed < timeout)
            {
                cancellationToken.ThrowIfCancellationRequested();

                IntPtr foregroundWindow = WindowUtility.GetForegroundWindow();
                if (foregroundWindow != IntPtr.Zero)
                {
                    WindowUtility.GetWindowThreadProcessId(foregroundWindow, out uint processId);
                    if (processId != 0 && processId != ownProcessId)
                    {
                        return WindowUtility.GetApplicationWindowInfo(foregroundWindow);
                    }
                }

                await Task.Delay(PollInterval, cancellationToken);
            }

            return null;
        }
    }
}
