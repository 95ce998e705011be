/*
 * Finds the caret of a window's GUI thread as a rectangle in physical screen pixels.
 * GetCaretPosition asks Win32 for the thread's caret, which comes back in client coordinates of
 * the caret's window. It scales that with GetDpiScaleForWindow and then moves the origin to screen
 * space with ClientToScreen. The scale stays 1 when the target process is per-monitor DPI aware or
 * a DPI query fails; otherwise it is the monitor's effective DPI divided by the window's DPI.
 * Missing thread info or a missing caret returns null, with the reason in the log.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

internal class ScreenSpaceCaretFinder
{
    /// <summary>
    /// Flag telling MonitorFromWindow to return the nearest monitor when the window lies on none.
    /// </summary>
    private const uint MONITOR_DEFAULTTONEAREST = 2;

    [DllImport("user32.dll")]
    static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(nint hWnd, out uint lpdwProcessId);

    [DllImport("user32.dll")]
    static extern nint GetForegroundWindow();

    [DllImport("user32.dll")]
    static extern bool ClientToScreen(nint hWnd, ref POINT lpPoint);

    [DllImport("Shcore.dll")]
    private static extern int GetProcessDpiAwareness(IntPtr hprocess, out PROCESS_DPI_AWARENESS value);

    private enum PROCESS_DPI_AWARENESS
    {
        PROCESS_DPI_UNAWARE = 0,
        PROCESS_SYSTEM_DPI_AWARE = 1,
        PROCESS_PER_MONITOR_DPI_AWARE = 2
    }

    [DllImport("User32.dll")]
    private static extern nint MonitorFromWindow(nint hwnd, uint dwFlags);

    [DllImport("User32.dll")]
    private static extern uint GetDpiForWindow(nint hwnd);

    [DllImport("Shcore.dll", SetLastError = false)]
    private static extern int GetDpiForMonitor(nint hmonitor, Monitor_DPI_Type dpiType, out uint dpiX, out uint dpiY);

    private enum Monitor_DPI_Type
    {
        MDT_EFFECTIVE_DPI = 0,
        MDT_ANGULAR_DPI = 1,
        MDT_RAW_DPI = 2,
    }

    /// <summary>
    /// processId is used only for the DPI check; the handle supplies its owning thread and is the
    /// target of the DPI queries.
    /// </summary>
    public static CaretPixelPosition? GetCaretPosition(nint foregroundWindowHwnd, int processId, StringBuilder log)
    {
        var windowThreadId = GetWindowThreadProcessId(foregroundWindowHwnd, out _);

        log.AppendLine($"WindowThreadProcessId: {windowThreadId}");

        GUITHREADINFO guiInfo = new GUITHREADINFO();
        // GetGUIThreadInfo requires cbSize to be set before the call.
        guiInfo.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));


        if (!GetGUIThreadInfo(windowThreadId, ref guiInfo))
        {
            log.AppendLine("GetGUIThreadInfo failed.");

            return null;
        }

        // The call can succeed and still report no caret, for instance when the focused control
        // shows none.
        if (guiInfo.hwndCaret == IntPtr.Zero)
        {
            log.AppendLine(
                $"guiInfo.hwndCaret is not available in: {JsonConvert.SerializeObject(guiInfo)}. Usually means the currently focused field does not contain a caret.");

            return null;
        }

        var (scaleX, scaleY) = GetDpiScaleForWindow(foregroundWindowHwnd, processId, log);

        // Scaling happens before ClientToScreen, so only the client offset is scaled. Example:
        // rcCaret.Left 50 at scale 1.5 becomes 75, and ClientToScreen then adds the caret window's
        // client origin.
        var physicalPos = new POINT
        {
            X = (int)(guiInfo.rcCaret.Left * scaleX),
            Y = (int)(guiInfo.rcCaret.Top * scaleY)
        };


        ClientToScreen(guiInfo.hwndCaret, ref physicalPos);

        // Width and height are scaled the same way but not truncated, so a 1×16 caret at scale 1.5
        // becomes 1.5×24.
        var caret = new CaretPixelPosition
        {
            GuiThreadInfo = guiInfo,
            ScreenSpace = new Rect
            {
                X = physicalPos.X,
                Y = physicalPos.Y,
                Width = Math.Abs(guiInfo.rcCaret.Left - guiInfo.rcCaret.Right) * scaleX,
                Height = Math.Abs(guiInfo.rcCaret.Bottom - guiInfo.rcCaret.Top) * scaleY
            },
            ThreadId = windowThreadId
        };

        log.AppendLine($"Caret pixel position found: {JsonConvert.SerializeObject(caret)}");

        return caret;
    }

    private static (double dpiScaleX, double dpiScaleY) GetDpiScaleForWindow(nint foregroundWindowHwnd, int processId, StringBuilder log)
    {
        double scaleX = 1.0;
        double scaleY = 1.0;

        // A non-zero HRESULT means the awareness could not be read, and the caret is then used
        // unscaled.
        if (GetProcessDpiAwareness(System.Diagnostics.Process.GetProcessById(processId).Handle, out var value) != 0)
        {
            log.AppendLine("Failed to get DPI - GetProcessDpiAwareness");
            return (scaleX, scaleY);
        }

        if (value == PROCESS_DPI_AWARENESS.PROCESS_PER_MONITOR_DPI_AWARE)
        {
            // all good - the screen capperties are already scaled by dpi if we have set PROCESS_PER_MONITOR_DPI_AWARE somewhere in our process...  
            log.AppendLine($"The window is DPI aware ({value}), we do not need to scale the caret information");
            return (scaleX, scaleY);
        }


        log.AppendLine($"The window is not DPI aware: {value}");

        // This is a not aware window, scale things...

        uint windowDpi = GetDpiForWindow(foregroundWindowHwnd);

        log.AppendLine($"windowDpi: {windowDpi}");

        nint monitor = MonitorFromWindow(foregroundWindowHwnd, MONITOR_DEFAULTTONEAREST);

        log.AppendLine($"monitor pointer: {monitor}");

        var result = GetDpiForMonitor(monitor, Monitor_DPI_Type.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);

        if (result == 0)
        {
            log.AppendLine($"GetDpiForMonitor: dpiX: {dpiX}, dpiY: {dpiY}");

            if (dpiX != dpiY)
            {
                log.AppendLine($"Warning: DPI is not uniform! dpiX={dpiX}, dpiY={dpiY}");
            }

            // Example: a 144 DPI monitor and a 96 DPI window give a scale of 1.5 on each axis.
            scaleX = (double)dpiX / windowDpi;
            scaleY = (double)dpiY / windowDpi;

            log.AppendLine($"dpiScaleX: {dpiX}, dpiScaleY: {dpiY}");
        }
        else
        {
            log.AppendLine("Failed to get DPI for monitor.");
        }

        return (scaleX, scaleY);
    }
}
