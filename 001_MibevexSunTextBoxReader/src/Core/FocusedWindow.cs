using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Mibevex.Sun.TextBoxReader.Core;

/// <summary>
/// The window that has the keyboard focus in the foreground application, with its process.
/// </summary>
public static class FocusedWindow
{
    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int Left, Top, Right, Bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct GUITHREADINFO
    {
        public int cbSize;
        public int flags;
        public IntPtr hwndActive;
        public IntPtr hwndFocus;
        public IntPtr hwndCapture;
        public IntPtr hwndMenuOwner;
        public IntPtr hwndMoveSize;
        public IntPtr hwndCaret;
        public RECT rcCaret;
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

    public static (IntPtr hwnd, int processId) Get()
    {
        var foreground = GetForegroundWindow();
        var threadId = GetWindowThreadProcessId(foreground, out var processId);
        var info = new GUITHREADINFO { cbSize = Marshal.SizeOf<GUITHREADINFO>() };
        var hwnd = GetGUIThreadInfo(threadId, ref info) && info.hwndFocus != IntPtr.Zero ? info.hwndFocus : foreground;
        return (hwnd, processId);
    }

    /// <summary>
    /// Edit, RichEdit20W, RICHEDIT50W, WindowsForms10.EDIT... all answer the edit messages.
    /// </summary>
    public static bool IsEditControl(IntPtr hwnd)
    {
        var className = new StringBuilder(256);
        GetClassName(hwnd, className, className.Capacity);
        return className.ToString().Contains("edit", StringComparison.OrdinalIgnoreCase);
    }

    public static string? GetProcessName(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return process.ProcessName;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
