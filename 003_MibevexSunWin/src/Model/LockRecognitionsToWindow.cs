/*
 * Captures the foreground window's handle and owning process id, then later checks whether that
 * window still exists under the same process and whether it currently has focus. Instances come
 * from TryCreateFromCurrentWindow, which returns null when no window or process id is found; both
 * properties are init-only and stored through the base class's SetField.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.Service;
using System;

namespace Mibevex.SunWin.Model
{
    public class LockRecognitionsToWindow : BaseNotifyPropertyChanged
    {
        private nint _WindowHandler;
        public required nint WindowHandler
        {
            get => _WindowHandler;
            init
            {
                SetField(ref _WindowHandler, value);
            }
        }

        private uint _ProcessId;
        public required uint ProcessId
        {
            get => _ProcessId;
            init => SetField(ref _ProcessId, value);
        }

        public bool HasFocus()
        {
            // True only when this exact handle is the foreground window; the process id is not
            // consulted here.
            return WindowUtility.GetForegroundWindow() == WindowHandler;
        }

        public bool Exists()
        {
            if (WindowUtility.IsWindow(WindowHandler) == false)
            {
                return false;
            }

            uint foundProcessId;
            // The process id is rechecked because Windows can reuse a handle after the original
            // window closes, so a mismatch means the handle points at a different window.
            WindowUtility.GetWindowThreadProcessId(WindowHandler, out foundProcessId);
            if (foundProcessId != ProcessId)
            {
                return false;
            }

            return true;
        }

        public static LockRecognitionsToWindow? TryCreateFromCurrentWindow()
        {
            nint windowHandler = WindowUtility.GetForegroundWindow();
            // Zero means there is no foreground window, so nothing is captured.
            if (windowHandler == nint.Zero)
            {
                return null;
            }

            uint processId;
            WindowUtility.GetWindowThreadProcessId(windowHandler, out processId);
            // A zero process id means no owner was resolved for the handle, so it is not kept.
            if (processId == 0)
            {
                return null;
            }

            return new LockRecognitionsToWindow
            {
                ProcessId = processId,
                WindowHandler = windowHandler,
            };
        }
    }
}
