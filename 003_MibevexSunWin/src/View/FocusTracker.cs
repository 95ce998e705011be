/*
 * Polls the foreground window every 100 ms on a background task and remembers the last handle that
 * is not the main window. ReturnFocusToPreviousWindow then brings that window back to the
 * foreground. While the stored handle is zero, the restore call does nothing.
 */
using System;
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.View;

public class FocusTracker
{
    private readonly IntPtr mainWindowHandle;
    private IntPtr focusedWindow = IntPtr.Zero;

    public FocusTracker(IntPtr mainWindowHandle)
    {
        this.mainWindowHandle = mainWindowHandle;

        Task.Run(Run);
    }

    /// <summary>
    /// Keeps track of the focussed window for restoring focus after dictation box is closed
    /// </summary>
    private async Task Run()
    {
        while (true)
        {
            await Task.Delay(100);

            var currentFocusedWindow = WindowUtility.GetForegroundWindow();

            if (currentFocusedWindow == mainWindowHandle)
                continue;

            focusedWindow = currentFocusedWindow;
        }
    }

    public void ReturnFocusToPreviousWindow()
    {
        if (focusedWindow != IntPtr.Zero)
            WindowUtility.SetForegroundWindow(focusedWindow);
    }
}
