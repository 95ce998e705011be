// Stand-in for MaterialDesignThemes.Wpf.PackIcon (MaterialDesignThemes package). The package's
// icon art (SVG path data per kind) can't be had here, so every kind gives the same blank
// placeholder: a path that only spans the 24 x 24 icon box and draws nothing.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public class PackIcon : Control
{
	private const string BlankPlaceholderData = "M0,0 M24,24";

	public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
		nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(default(PackIconKind)));

	public PackIconKind Kind
	{
		get => (PackIconKind)GetValue(KindProperty);
		set => SetValue(KindProperty, value);
	}

	/// <summary>
	/// Path markup of the icon of <see cref="Kind"/>.
	/// </summary>
	public string Data => BlankPlaceholderData;
}
