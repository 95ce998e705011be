using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// A low-level keyboard hook (WH_KEYBOARD_LL) that reports every key event of the session,
    /// whichever application has the focus. A handler that sets Handled keeps the key from the
    /// other applications. The hook runs on the thread that creates the listener, which must pump
    /// messages (the UI thread).
    /// </summary>
    public class GlobalKeyboardListener : IDisposable
    {
        public enum KeyboardState
        {
            KeyDown = 0x0100,
            KeyUp = 0x0101,
            SysKeyDown = 0x0104,
            SysKeyUp = 0x0105
        }

        /// <summary>
        /// The KBDLLHOOKSTRUCT the hook receives for a key event.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct LowLevelKeyboardInputEvent
        {
            public int VirtualCode;
            public int HardwareScanCode;
            public int Flags;
            public int TimeStamp;
            public IntPtr AdditionalInformation;

            /// <summary>
            /// The virtual key code as a WinForms key, comparable with Hotkey.KeyCode.
            /// </summary>
            public Keys WinformKey => (Keys)VirtualCode;
        }

        private const int WH_KEYBOARD_LL = 13;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        public event EventHandler<GlobalKeyboardHookEventArgs>? KeyboardPressed;

        /// <summary>
        /// Kept in a field so the garbage collector does not collect the delegate the hook calls.
        /// </summary>
        private readonly HookProc hookProc;
        private IntPtr hookHandle;

        public GlobalKeyboardListener()
        {
            hookProc = LowLevelKeyboardProc;
            // A low-level hook needs a module handle but is not injected anywhere; user32 is
            // always loaded.
            var user32 = LoadLibrary("User32");
            hookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, user32, 0);
            if (hookHandle == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Failed to install the global keyboard hook");
            }
        }

        private IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must be passed on without processing.
            if (nCode >= 0 && Enum.IsDefined(typeof(KeyboardState), (int)wParam))
            {
                var keyboardData = Marshal.PtrToStructure<LowLevelKeyboardInputEvent>(lParam);
                var eventArguments = new GlobalKeyboardHookEventArgs(keyboardData, (KeyboardState)(int)wParam);
                KeyboardPressed?.Invoke(this, eventArguments);
                if (eventArguments.Handled)
                {
                    return (IntPtr)1;
                }
            }
            return CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
        }

        public void Dispose()
        {
            if (hookHandle != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hookHandle);
                hookHandle = IntPtr.Zero;
            }
        }
    }
}
