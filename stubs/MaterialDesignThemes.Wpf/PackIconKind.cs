// Stand-in for MaterialDesignThemes.Wpf.PackIconKind (MaterialDesignThemes package): only the
// kinds the code names.
namespace MaterialDesignThemes.Wpf;

public enum PackIconKind
{
	AlertBox,
	ArrowUpDown,
	CodeJson,
	Keyboard,
	KeyboardSettings,
	Microphone,
	MicrophoneOff,
	Mouse,
	MouseMoveDown,
	TextBox,
	Timer,
}
