using System;
using System.Diagnostics;
using System.Threading;
using Mibevex.Sun.TextBoxReader.LockedTextField;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

/// <summary>
/// Forces the focus onto the locked field with this thread's input attached to the foreground
/// window, waits until the field reports the focus, runs the transfer and gives the foreground
/// back to the window that had it.
/// </summary>
public class FocusSwitchFallback : IFocusSwitchFallback
{
    private static readonly TimeSpan FocusTimeout = TimeSpan.FromMilliseconds(500);
    private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(25);

    public bool TryRun(LockTarget target, UiaFocusTarget element, Action transfer,
        ILockedTextFieldFocusProbe? probe = null)
    {
        var previousWindow = WindowUtility.GetForegroundWindow();
        element.TryForceFocus();

        var stopwatch = Stopwatch.StartNew();
        while (!(probe?.IsFocused() ?? element.HasFocus()))
        {
            if (stopwatch.Elapsed > FocusTimeout)
            {
                return false;
            }
            Thread.Sleep(PollInterval);
        }

        try
        {
            transfer();
        }
        finally
        {
            if (previousWindow != target.TopWindow)
            {
                UiaFocusTarget.RestoreForeground(previousWindow);
            }
        }
        return true;
    }
}
