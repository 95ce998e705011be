// Stand-in for WK.Libraries.HotkeyListenerNS.HotkeyListener (HotkeyListener package): only its
// conversion of a hotkey to text such as "Control + Shift + X".
using System.Windows.Forms;

namespace WK.Libraries.HotkeyListenerNS;

public static class HotkeyListener
{
	/// <summary>
	/// Writes the modifiers in the order Control, Shift, Alt, then the key; digit keys are written
	/// as the digit.
	/// </summary>
	public static string Convert(Hotkey hotkey)
	{
		var parts = new List<string>();
		if ((hotkey.Modifiers & Keys.Control) == Keys.Control)
			parts.Add("Control");
		if ((hotkey.Modifiers & Keys.Shift) == Keys.Shift)
			parts.Add("Shift");
		if ((hotkey.Modifiers & Keys.Alt) == Keys.Alt)
			parts.Add("Alt");
		parts.Add(hotkey.KeyCode is >= Keys.D0 and <= Keys.D9
			? ((int)(hotkey.KeyCode - Keys.D0)).ToString()
			: hotkey.KeyCode.ToString());
		return string.Join(" + ", parts);
	}

	internal static Keys ParseKey(string name)
	{
		if (name.Length == 1 && char.IsAsciiDigit(name[0]))
			return Keys.D0 + (name[0] - '0');
		if (Enum.TryParse(name, true, out Keys key) && !int.TryParse(name, out _))
			return key;
		throw new ArgumentException($"'{name}' is not a key.", nameof(name));
	}
}
