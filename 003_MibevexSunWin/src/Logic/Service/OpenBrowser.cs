/*
 * Opens a URL in the user's browser. It first tries Process.Start on the URL directly. If that
 * throws, it falls back to the launcher of the current platform, and on any other platform it
 * rethrows the original exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Mibevex.SunWin.Logic.Service
{
    public class OpenBrowser
    {
        public static void OpenUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // UseShellExecute makes Windows hand the URL to its registered handler instead
                    // of trying to run it as an executable.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    Process.Start("open", url);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
