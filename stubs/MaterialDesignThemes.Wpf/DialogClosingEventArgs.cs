// Stand-in for MaterialDesignThemes.Wpf.DialogClosingEventArgs and DialogClosingEventHandler
// (MaterialDesignThemes package).
namespace MaterialDesignThemes.Wpf;

public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

public class DialogClosingEventArgs : EventArgs
{
	public DialogClosingEventArgs(object? parameter)
	{
		Parameter = parameter;
	}

	/// <summary>
	/// The value the dialog closes with.
	/// </summary>
	public object? Parameter { get; }
}
