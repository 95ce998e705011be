using System;
using System.Runtime.InteropServices;
using System.Windows.Automation;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

/// <summary>
/// One text field that can be given the keyboard focus again later: its UI Automation element and
/// the top-level window it lives in.
/// </summary>
public sealed class UiaFocusTarget
{
    private const uint GA_ROOT = 2;

    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool BringWindowToTop(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool IsWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
    private static extern uint GetWindowProcessId(IntPtr hWnd, out uint processId);

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentThreadId();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, [MarshalAs(UnmanagedType.Bool)] bool fAttach);

    private readonly int[] runtimeId;
    private readonly uint processId;

    public UiaFocusTarget(AutomationElement element, IntPtr topWindow)
    {
        Element = element;
        TopWindow = topWindow;
        runtimeId = element.GetRuntimeId();
        GetWindowProcessId(topWindow, out processId);
    }

    public AutomationElement Element { get; }

    public IntPtr TopWindow { get; }

    /// <summary>
    /// Window handles are reused, so a live handle that now belongs to another process counts as
    /// gone.
    /// </summary>
    public bool IsWindowAlive => IsWindow(TopWindow) && GetWindowProcessId(TopWindow, out var currentProcessId) != 0 && currentProcessId == processId;

    /// <summary>
    /// True when the keyboard focus is on this element right now.
    /// </summary>
    public bool HasFocus()
    {
        try
        {
            var focused = AutomationElement.FocusedElement;
            return focused != null && Automation.Compare(focused.GetRuntimeId(), runtimeId);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Brings the top-level window to the front and focuses the element.
    /// </summary>
    public bool TryFocus()
    {
        try
        {
            SetForegroundWindow(TopWindow);
            Element.SetFocus();
            return HasFocus();
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The same as TryFocus, but with this thread's input attached to the foreground window's
    /// thread, which lets SetForegroundWindow through when Windows would refuse it.
    /// </summary>
    public bool TryForceFocus()
    {
        var foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
        var currentThread = GetCurrentThreadId();
        var attached = foregroundThread != 0 && foregroundThread != currentThread
            && AttachThreadInput(currentThread, foregroundThread, true);
        try
        {
            BringWindowToTop(TopWindow);
            return TryFocus();
        }
        finally
        {
            if (attached)
            {
                AttachThreadInput(currentThread, foregroundThread, false);
            }
        }
    }

    public static IntPtr GetForegroundTopWindow()
    {
        var foreground = GetForegroundWindow();
        var root = GetAncestor(foreground, GA_ROOT);
        return root == IntPtr.Zero ? foreground : root;
    }

    /// <summary>
    /// Gives the foreground back to a window that had it before a focus switch.
    /// </summary>
    public static void RestoreForeground(IntPtr window)
    {
        if (window != IntPtr.Zero && IsWindow(window))
        {
            SetForegroundWindow(window);
        }
    }
}
