/*
 * Adds a Screen extension that gives 96 divided by the DPI of that screen's monitor, per axis.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DpiScale = System.Windows.DpiScale;

namespace Mibevex.SunWin.View
{
    public static class ScreenExtensions
    {
        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint([In] Point pt, [In] uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static DpiScale GetDpi(this Screen screen, DpiType dpiType)
        {
            // A point one pixel inside the top-left corner lies on this screen and so locates its
            // monitor; the returned HRESULT is ignored.
            _ = GetDpiForMonitor(MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), 2 /*MONITOR_DEFAULTTONEAREST*/), dpiType, out uint dpiX, out uint dpiY);
            // The ratios are the inverse of the usual DpiScale: at 144 DPI each axis gives 96/144
            // ≈ 0.667.
            return new(96.0 / dpiX, 96.0 / dpiY);
        }
    }
}
