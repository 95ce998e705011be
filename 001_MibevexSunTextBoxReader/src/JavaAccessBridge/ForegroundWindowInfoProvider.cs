/*
 * Gets the foreground window handle and fills the result with the owning process's id and name,
 * writing a failed name lookup into the shared log instead of throwing.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

internal static class ForegroundWindowInfoProvider
{
    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    private static extern IntPtr NativeGetForegroundWindow();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

    public static IntPtr GetForegroundWindow()
    {
        return NativeGetForegroundWindow();
    }

    public static void FillProcessInformation(TextBoxResult result, IntPtr hwnd, StringBuilder log)
    {
        GetWindowThreadProcessId(hwnd, out var processId);
        result.ProcessId = (int)processId;

        // A zero id means the owner could not be determined, so no process lookup is attempted and
        // ProcessId stays 0.
        if (processId == 0)
            return;

        try
        {
            using var process = Process.GetProcessById((int)processId);
            result.ProcessName = process.ProcessName;
        }
        catch (Exception exception)
        {
            log.AppendLine($"Could not resolve process name: {exception.Message}");
        }
    }
}
