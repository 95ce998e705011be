/*
 * Tells whether modifier keys are held right now by calling Win32 GetKeyState, which reports key
 * state as seen by the calling thread's input. IsPressed is the single primitive.
 * IsModifiersPressed checks that every modifier in a key combination is down, and
 * AreExactlyModifiersPressed also requires that none of the other Control, Shift, Alt or Windows
 * keys is down.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Helper method to list current state of key modifers
/// </summary>
public static class HotkeyModifers
{
    [DllImport("USER32.dll", EntryPoint = "GetKeyState")]
    private static extern short GetKeyState(Keys nVirtKey);

    /// <summary>
    /// The high bit of GetKeyState's result, set while the key is down; the low toggle bit is
    /// ignored.
    /// </summary>
    const int KEY_PRESSED = 0x8000;

    /// <summary>
    /// Mixes the modifier flags Control, Alt and Shift with individual key codes;
    /// IsModifiersPressed maps the flags to their left and right keys.
    /// </summary>
    private static readonly List<Keys> AllModifiers = new()
    {
        Keys.Control, Keys.LControlKey, Keys.RControlKey, Keys.Alt, Keys.Shift, Keys.ShiftKey,
        Keys.LShiftKey, Keys.RShiftKey, Keys.Menu, Keys.LMenu, Keys.RMenu
    };

    public static bool IsPressed(Keys key)
    {
        // The short is sign-extended; for example, a result of 0xFF80 (negative) masked with
        // 0x8000 is nonzero, so the key counts as pressed.
        return Convert.ToBoolean(GetKeyState(key) & KEY_PRESSED);
    }

    /// <summary>
    /// DO NOT USE THIS METHOD!
    /// This method detect hotkeys in wrong way, because keypress contain modifier keypress as well
    /// </summary>
    public static bool IsModifiersPressed(Keys keys)
    {
        var processModifiers = new List<Keys>();

        foreach (var genericModifier in AllModifiers)
        {
            // A bitwise subset test. Example: for Control | Shift | A, only the Control and Shift
            // entries are collected.
            if ((keys & genericModifier) == genericModifier)
            {
                processModifiers.Add(genericModifier);
            }
        }

        foreach (var modifier in processModifiers)
        {
            switch (modifier)
            {
                // A generic flag passes if either its left or its right key is down.
                case Keys.Control:
                    if ((!IsPressed(Keys.LControlKey)) && (!IsPressed(Keys.RControlKey))) return false;
                    break;
                case Keys.Shift:
                case Keys.ShiftKey:
                    if ((!IsPressed(Keys.LShiftKey)) && (!IsPressed(Keys.RShiftKey))) return false;
                    break;
                case Keys.Menu:
                case Keys.Alt:
                    if ((!IsPressed(Keys.LMenu)) && (!IsPressed(Keys.RMenu))) return false;
                    break;
                // The remaining entries are specific keys and must be down themselves.
                default:
                    if (!IsPressed(modifier)) return false;
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// True when exactly the given modifiers are held down, no more and no less.
    /// </summary>
    public static bool AreExactlyModifiersPressed(Keys modifiers)
    {
        // Keys has no Windows modifier flag, so LWin serves as the mask for the Windows row.
        var expected = new[]
        {
            (mask: Keys.Control, left: Keys.LControlKey, right: Keys.RControlKey),
            (mask: Keys.Shift,   left: Keys.LShiftKey,   right: Keys.RShiftKey),
            (mask: Keys.Alt,     left: Keys.LMenu,       right: Keys.RMenu),
            (mask: Keys.LWin,    left: Keys.LWin,        right: Keys.RWin),
        };

        foreach (var (mask, left, right) in expected)
        {
            bool needed = (modifiers & mask) == mask;
            bool pressed = IsPressed(left) || IsPressed(right);
            // Example: with modifiers = Control | Shift, Ctrl and Shift down passes, but if Alt is
            // also down, the Alt row has needed false and pressed true, so the result is false.
            if (needed != pressed) return false;
        }
        return true;
    }
}
