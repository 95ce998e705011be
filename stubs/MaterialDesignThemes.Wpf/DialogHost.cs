// Stand-in for MaterialDesignThemes.Wpf.DialogHost (MaterialDesignThemes package). It shows its
// Content; Show puts a dialog over it (template in Themes/Generic.xaml) and completes with the
// value the dialog closes with, given by CloseDialogCommand's parameter or Close.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf;

public class DialogHost : ContentControl
{
	private static readonly HashSet<DialogHost> LoadedInstances = new();

	/// <summary>
	/// Closes the dialog of the host it is raised in; the command parameter is the value the
	/// dialog closes with.
	/// </summary>
	public static readonly RoutedCommand CloseDialogCommand = new(nameof(CloseDialogCommand), typeof(DialogHost));

	public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
		nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

	public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
		nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

	public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
		nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

	private TaskCompletionSource<object?>? dialogTaskCompletionSource;

	static DialogHost()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
	}

	public DialogHost()
	{
		Loaded += (_, _) => LoadedInstances.Add(this);
		Unloaded += (_, _) => LoadedInstances.Remove(this);
		CommandBindings.Add(new CommandBinding(CloseDialogCommand, (_, e) => Close(e.Parameter), (_, e) => e.CanExecute = IsOpen));
	}

	public event DialogClosingEventHandler? DialogClosing;

	public object? Identifier
	{
		get => GetValue(IdentifierProperty);
		set => SetValue(IdentifierProperty, value);
	}

	public bool IsOpen
	{
		get => (bool)GetValue(IsOpenProperty);
		set => SetValue(IsOpenProperty, value);
	}

	public object? DialogContent
	{
		get => GetValue(DialogContentProperty);
		set => SetValue(DialogContentProperty, value);
	}

	/// <summary>
	/// Shows content as the dialog of the loaded host with this identifier; the task gives the
	/// value the dialog closes with.
	/// </summary>
	public static Task<object?> Show(object content, object? dialogIdentifier)
	{
		return GetInstance(dialogIdentifier).ShowDialog(content);
	}

	public static bool IsDialogOpen(object? dialogIdentifier)
	{
		return GetInstance(dialogIdentifier).IsOpen;
	}

	public static void Close(object? dialogIdentifier, object? parameter)
	{
		GetInstance(dialogIdentifier).Close(parameter);
	}

	private static DialogHost GetInstance(object? dialogIdentifier)
	{
		if (LoadedInstances.Count == 0)
			throw new InvalidOperationException("No loaded DialogHost instances.");

		var targets = LoadedInstances.Where(host => dialogIdentifier == null || Equals(dialogIdentifier, host.Identifier)).ToList();
		if (targets.Count == 0)
			throw new InvalidOperationException("No loaded DialogHost has an Identifier property matching dialogIdentifier ('" + dialogIdentifier + "') argument.");
		if (targets.Count > 1)
			throw new InvalidOperationException("Multiple viable DialogHosts. Specify a unique Identifier on each DialogHost, especially where multiple Windows are a concern.");
		return targets[0];
	}

	private Task<object?> ShowDialog(object content)
	{
		if (IsOpen)
			throw new InvalidOperationException("DialogHost is already open.");

		dialogTaskCompletionSource = new TaskCompletionSource<object?>();
		DialogContent = content;
		IsOpen = true;
		CommandManager.InvalidateRequerySuggested();
		return dialogTaskCompletionSource.Task;
	}

	private void Close(object? parameter)
	{
		if (!IsOpen)
			return;

		DialogClosing?.Invoke(this, new DialogClosingEventArgs(parameter));

		IsOpen = false;
		DialogContent = null;
		var completionSource = dialogTaskCompletionSource;
		dialogTaskCompletionSource = null;
		completionSource?.TrySetResult(parameter);
	}
}
