// Stand-in for WindowsInput.MouseSimulator (InputSimulator package): mouse buttons and wheel sent
// through user32's SendInput at the current cursor position.
using static WindowsInput.Native.NativeMethods;

namespace WindowsInput;

public class MouseSimulator
{
	public MouseSimulator LeftButtonDown() => Send(MOUSEEVENTF_LEFTDOWN);

	public MouseSimulator LeftButtonUp() => Send(MOUSEEVENTF_LEFTUP);

	public MouseSimulator LeftButtonClick() => Send(MOUSEEVENTF_LEFTDOWN, MOUSEEVENTF_LEFTUP);

	public MouseSimulator LeftButtonDoubleClick() => Send(MOUSEEVENTF_LEFTDOWN, MOUSEEVENTF_LEFTUP, MOUSEEVENTF_LEFTDOWN, MOUSEEVENTF_LEFTUP);

	public MouseSimulator RightButtonDown() => Send(MOUSEEVENTF_RIGHTDOWN);

	public MouseSimulator RightButtonUp() => Send(MOUSEEVENTF_RIGHTUP);

	public MouseSimulator RightButtonClick() => Send(MOUSEEVENTF_RIGHTDOWN, MOUSEEVENTF_RIGHTUP);

	public MouseSimulator RightButtonDoubleClick() => Send(MOUSEEVENTF_RIGHTDOWN, MOUSEEVENTF_RIGHTUP, MOUSEEVENTF_RIGHTDOWN, MOUSEEVENTF_RIGHTUP);

	public MouseSimulator MiddleButtonDown() => Send(MOUSEEVENTF_MIDDLEDOWN);

	public MouseSimulator MiddleButtonUp() => Send(MOUSEEVENTF_MIDDLEUP);

	public MouseSimulator MiddleButtonClick() => Send(MOUSEEVENTF_MIDDLEDOWN, MOUSEEVENTF_MIDDLEUP);

	public MouseSimulator MiddleButtonDoubleClick() => Send(MOUSEEVENTF_MIDDLEDOWN, MOUSEEVENTF_MIDDLEUP, MOUSEEVENTF_MIDDLEDOWN, MOUSEEVENTF_MIDDLEUP);

	/// <param name="buttonId">1 for the first X button, 2 for the second.</param>
	public MouseSimulator XButtonDown(int buttonId) => SendX(buttonId, MOUSEEVENTF_XDOWN);

	public MouseSimulator XButtonUp(int buttonId) => SendX(buttonId, MOUSEEVENTF_XUP);

	public MouseSimulator XButtonClick(int buttonId) => SendX(buttonId, MOUSEEVENTF_XDOWN, MOUSEEVENTF_XUP);

	public MouseSimulator XButtonDoubleClick(int buttonId) => SendX(buttonId, MOUSEEVENTF_XDOWN, MOUSEEVENTF_XUP, MOUSEEVENTF_XDOWN, MOUSEEVENTF_XUP);

	/// <summary>
	/// Positive clicks scroll up (away from the user), negative down.
	/// </summary>
	public MouseSimulator VerticalScroll(int scrollAmountInClicks) => SendWheel(MOUSEEVENTF_WHEEL, scrollAmountInClicks);

	/// <summary>
	/// Positive clicks scroll right, negative left.
	/// </summary>
	public MouseSimulator HorizontalScroll(int scrollAmountInClicks) => SendWheel(MOUSEEVENTF_HWHEEL, scrollAmountInClicks);

	private MouseSimulator Send(params uint[] flags)
	{
		DispatchInput(flags.Select(flag => MouseInput(flag, 0)).ToArray());
		return this;
	}

	private MouseSimulator SendX(int buttonId, params uint[] flags)
	{
		DispatchInput(flags.Select(flag => MouseInput(flag, (uint)buttonId)).ToArray());
		return this;
	}

	private MouseSimulator SendWheel(uint flag, int scrollAmountInClicks)
	{
		DispatchInput([MouseInput(flag, unchecked((uint)(scrollAmountInClicks * WHEEL_DELTA)))]);
		return this;
	}

	private static INPUT MouseInput(uint flags, uint mouseData)
	{
		return new INPUT
		{
			Type = INPUT_MOUSE,
			Data = new INPUTUNION { Mouse = new MOUSEINPUT { Flags = flags, MouseData = mouseData } }
		};
	}
}
