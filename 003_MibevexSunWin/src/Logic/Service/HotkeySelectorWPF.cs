using System.Windows.Forms;
using System.Windows.Input;
using WK.Libraries.HotkeyListenerNS;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// Turns a WPF TextBox into a hotkey selector: while enabled, the keys pressed in it are shown
    /// as a hotkey text such as "Control + Space", which Hotkey reads back. Only modifiers held so
    /// far show as e.g. "Control + None", and a combination that can't serve as a global hotkey
    /// shows as "Unsupported".
    /// </summary>
    public class HotkeySelectorWPF
    {
        public const string EmptyHotkeyText = "None";
        public const string InvalidHotkeyText = "Unsupported";

        /// <summary>
        /// Enables the selector on the control and shows the hotkey it starts from.
        /// </summary>
        public void Enable(System.Windows.Controls.TextBox control, Hotkey hotkey)
        {
            // Removed first, so enabling twice does not handle each key twice.
            control.PreviewKeyDown -= Control_PreviewKeyDown;
            control.PreviewKeyUp -= Control_PreviewKeyUp;
            control.PreviewKeyDown += Control_PreviewKeyDown;
            control.PreviewKeyUp += Control_PreviewKeyUp;
            SetText(control, HotkeyListener.Convert(hotkey));
        }

        /// <summary>
        /// Disables the selector on the control; clearKeys empties its text.
        /// </summary>
        public void Disable(System.Windows.Controls.TextBox control, bool clearKeys)
        {
            control.PreviewKeyDown -= Control_PreviewKeyDown;
            control.PreviewKeyUp -= Control_PreviewKeyUp;
            if (clearKeys)
            {
                control.Text = string.Empty;
            }
        }

        private void Control_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Every key is taken by the selector, none reaches the text box itself.
            e.Handled = true;
            var control = (System.Windows.Controls.TextBox)sender;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = GetModifiers();

            if (IsModifierKey(key))
            {
                SetText(control, ModifiersText(modifiers));
                return;
            }

            // Back and Delete without modifiers clear the selection.
            if (modifiers == Keys.None && key is Key.Back or Key.Delete)
            {
                SetText(control, EmptyHotkeyText);
                return;
            }

            var keyCode = (Keys)KeyInterop.VirtualKeyFromKey(key);
            SetText(control, IsSupported(modifiers, keyCode)
                ? HotkeyListener.Convert(new Hotkey(modifiers, keyCode))
                : InvalidHotkeyText);
        }

        private void Control_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = true;
            var control = (System.Windows.Controls.TextBox)sender;
            // While no key is chosen yet, the text follows the modifiers still held.
            if (control.Text.EndsWith(EmptyHotkeyText))
            {
                SetText(control, ModifiersText(GetModifiers()));
            }
        }

        /// <summary>
        /// Without a modifier other than Shift, a key would fire while the user types, so only
        /// the function keys are allowed alone or with Shift.
        /// </summary>
        private static bool IsSupported(Keys modifiers, Keys keyCode)
        {
            if ((modifiers & (Keys.Control | Keys.Alt)) != Keys.None)
            {
                return true;
            }
            return keyCode is >= Keys.F1 and <= Keys.F24;
        }

        private static string ModifiersText(Keys modifiers)
        {
            return HotkeyListener.Convert(new Hotkey(modifiers, Keys.None));
        }

        private static Keys GetModifiers()
        {
            var modifiers = Keys.None;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                modifiers |= Keys.Control;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                modifiers |= Keys.Shift;
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                modifiers |= Keys.Alt;
            return modifiers;
        }

        private static bool IsModifierKey(Key key)
        {
            return key is Key.LeftCtrl or Key.RightCtrl or Key.LeftShift or Key.RightShift
                or Key.LeftAlt or Key.RightAlt or Key.LWin or Key.RWin;
        }

        private static void SetText(System.Windows.Controls.TextBox control, string text)
        {
            control.Text = text;
            control.CaretIndex = text.Length;
        }
    }
}
