// Stand-in for the InputSimulator package's user32 interop (WindowsInput.Native): SendInput and the
// INPUT structures it takes.
using System.Runtime.InteropServices;

namespace WindowsInput.Native;

internal static class NativeMethods
{
	public const uint INPUT_MOUSE = 0;
	public const uint INPUT_KEYBOARD = 1;

	public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
	public const uint KEYEVENTF_KEYUP = 0x0002;

	public const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
	public const uint MOUSEEVENTF_LEFTUP = 0x0004;
	public const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
	public const uint MOUSEEVENTF_RIGHTUP = 0x0010;
	public const uint MOUSEEVENTF_MIDDLEDOWN = 0x0020;
	public const uint MOUSEEVENTF_MIDDLEUP = 0x0040;
	public const uint MOUSEEVENTF_XDOWN = 0x0080;
	public const uint MOUSEEVENTF_XUP = 0x0100;
	public const uint MOUSEEVENTF_WHEEL = 0x0800;
	public const uint MOUSEEVENTF_HWHEEL = 0x1000;

	public const int WHEEL_DELTA = 120;

	[StructLayout(LayoutKind.Sequential)]
	public struct INPUT
	{
		public uint Type;
		public INPUTUNION Data;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct INPUTUNION
	{
		[FieldOffset(0)]
		public MOUSEINPUT Mouse;
		[FieldOffset(0)]
		public KEYBDINPUT Keyboard;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct MOUSEINPUT
	{
		public int X;
		public int Y;
		public uint MouseData;
		public uint Flags;
		public uint Time;
		public IntPtr ExtraInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct KEYBDINPUT
	{
		public ushort KeyCode;
		public ushort Scan;
		public uint Flags;
		public uint Time;
		public IntPtr ExtraInfo;
	}

	[DllImport("user32.dll", SetLastError = true)]
	public static extern uint SendInput(uint numberOfInputs, INPUT[] inputs, int sizeOfInputStructure);

	[DllImport("user32.dll")]
	public static extern uint MapVirtualKey(uint code, uint mapType);

	/// <summary>
	/// Sends the inputs in one call, so no other input comes between them.
	/// </summary>
	public static void DispatchInput(INPUT[] inputs)
	{
		if (inputs.Length == 0)
			return;

		uint sent = SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<INPUT>());
		if (sent != inputs.Length)
			throw new Exception("Some simulated input commands were not sent successfully. The most common reason for this happening are the security features of Windows including User Interface Privacy Isolation (UIPI).");
	}
}
