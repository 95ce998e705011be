// Stand-in for WindowsInput.InputSimulator (InputSimulator package): keyboard and mouse input
// simulated through user32's SendInput.
namespace WindowsInput;

public class InputSimulator
{
	public KeyboardSimulator Keyboard { get; } = new();

	public MouseSimulator Mouse { get; } = new();
}
