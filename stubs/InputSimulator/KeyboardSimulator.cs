// Stand-in for WindowsInput.KeyboardSimulator (InputSimulator package): key presses sent through
// user32's SendInput.
using WindowsInput.Native;
using static WindowsInput.Native.NativeMethods;

namespace WindowsInput;

public class KeyboardSimulator
{
	/// <summary>
	/// Keys that Windows sends with the extended-key flag.
	/// </summary>
	private static readonly HashSet<VirtualKeyCode> ExtendedKeys = new()
	{
		VirtualKeyCode.RMENU, VirtualKeyCode.RCONTROL, VirtualKeyCode.INSERT, VirtualKeyCode.DELETE,
		VirtualKeyCode.HOME, VirtualKeyCode.END, VirtualKeyCode.PRIOR, VirtualKeyCode.NEXT,
		VirtualKeyCode.LEFT, VirtualKeyCode.UP, VirtualKeyCode.RIGHT, VirtualKeyCode.DOWN,
		VirtualKeyCode.NUMLOCK, VirtualKeyCode.CANCEL, VirtualKeyCode.SNAPSHOT, VirtualKeyCode.DIVIDE,
		VirtualKeyCode.LWIN, VirtualKeyCode.RWIN, VirtualKeyCode.APPS,
	};

	public KeyboardSimulator KeyDown(VirtualKeyCode keyCode)
	{
		DispatchInput([KeyInput(keyCode, false)]);
		return this;
	}

	public KeyboardSimulator KeyUp(VirtualKeyCode keyCode)
	{
		DispatchInput([KeyInput(keyCode, true)]);
		return this;
	}

	public KeyboardSimulator KeyPress(VirtualKeyCode keyCode)
	{
		DispatchInput([KeyInput(keyCode, false), KeyInput(keyCode, true)]);
		return this;
	}

	/// <summary>
	/// Presses the modifiers in order, presses the key, then releases the modifiers in reverse
	/// order.
	/// </summary>
	public KeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode)
	{
		var modifiers = modifierKeyCodes.ToList();
		var inputs = new List<INPUT>();
		inputs.AddRange(modifiers.Select(modifier => KeyInput(modifier, false)));
		inputs.Add(KeyInput(keyCode, false));
		inputs.Add(KeyInput(keyCode, true));
		inputs.AddRange(Enumerable.Reverse(modifiers).Select(modifier => KeyInput(modifier, true)));
		DispatchInput(inputs.ToArray());
		return this;
	}

	public KeyboardSimulator Sleep(int millisecondsTimeout)
	{
		Thread.Sleep(millisecondsTimeout);
		return this;
	}

	private static INPUT KeyInput(VirtualKeyCode keyCode, bool keyUp)
	{
		uint flags = ExtendedKeys.Contains(keyCode) ? KEYEVENTF_EXTENDEDKEY : 0;
		if (keyUp)
			flags |= KEYEVENTF_KEYUP;

		return new INPUT
		{
			Type = INPUT_KEYBOARD,
			Data = new INPUTUNION
			{
				Keyboard = new KEYBDINPUT
				{
					KeyCode = (ushort)keyCode,
					Scan = (ushort)(MapVirtualKey((uint)keyCode, 0) & 0xFF),
					Flags = flags,
				}
			}
		};
	}
}
