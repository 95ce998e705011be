// Stand-in for WK.Libraries.HotkeyListenerNS.Hotkey (HotkeyListener package): a key with its
// modifier keys, read from and written as text such as "Control + Shift + X"; equal by value.
using System.Windows.Forms;

namespace WK.Libraries.HotkeyListenerNS;

public class Hotkey : IEquatable<Hotkey>
{
	public Hotkey(Keys modifiers = Keys.None, Keys keyCode = Keys.None)
	{
		Modifiers = modifiers;
		KeyCode = keyCode;
	}

	/// <summary>
	/// Reads text such as "Control + Space": the parts are joined by "+", Control, Shift and Alt
	/// are modifiers, the other part is the key (a <see cref="Keys"/> name, or a digit).
	/// </summary>
	/// <exception cref="ArgumentException">A part names no key.</exception>
	public Hotkey(string hotkey)
	{
		foreach (string part in hotkey.Split('+', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
		{
			Keys key = HotkeyListener.ParseKey(part);
			if (key is Keys.Control or Keys.Shift or Keys.Alt)
				Modifiers |= key;
			else
				KeyCode = key;
		}
	}

	public Keys KeyCode { get; set; }

	public Keys Modifiers { get; set; }

	public bool Equals(Hotkey? other) => other is not null && KeyCode == other.KeyCode && Modifiers == other.Modifiers;

	public override bool Equals(object? obj) => Equals(obj as Hotkey);

	public override int GetHashCode() => HashCode.Combine(KeyCode, Modifiers);

	public static bool operator ==(Hotkey? left, Hotkey? right) => left is null ? right is null : left.Equals(right);

	public static bool operator !=(Hotkey? left, Hotkey? right) => !(left == right);

	public override string ToString() => HotkeyListener.Convert(this);
}
