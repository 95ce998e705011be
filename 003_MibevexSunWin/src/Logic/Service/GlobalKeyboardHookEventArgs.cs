using System.ComponentModel;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// One key event of the global keyboard hook. Setting Handled keeps the key from the other
    /// applications.
    /// </summary>
    public class GlobalKeyboardHookEventArgs : HandledEventArgs
    {
        public GlobalKeyboardListener.KeyboardState KeyboardState { get; }
        public GlobalKeyboardListener.LowLevelKeyboardInputEvent KeyboardData { get; }

        public GlobalKeyboardHookEventArgs(GlobalKeyboardListener.LowLevelKeyboardInputEvent keyboardData, GlobalKeyboardListener.KeyboardState keyboardState)
        {
            KeyboardData = keyboardData;
            KeyboardState = keyboardState;
        }
    }
}
