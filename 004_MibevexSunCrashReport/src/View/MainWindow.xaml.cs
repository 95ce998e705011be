/*
 * Drives the crash report window, switching it between a compact and an expanded layout and
 * marking which of four menu items is selected. The show more and show less handlers swap which
 * button is visible, show or hide the MoreInformation panel, and resize the window between two
 * fixed sizes. The constructor starts the window in the compact state. Each item's Selected
 * handler removes the bottom border of the chosen item and gives the other three a full one-unit
 * border. Closing the dialog host shuts the whole application down.
 */
using System.Windows;
using System.Windows.Controls;

using MaterialDesignThemes.Wpf;

namespace Mibevex.Sun.CrashReport.View;

public partial class MainWindow : Window
{
	/// <summary>
	/// X is used as the width and Y as the height, so the compact layout is 675 by 300.
	/// </summary>
	private readonly Vector smallWindowSize = new(675d, 300d);
	private readonly Vector bigWindowSize = new(850d, 600d);

	public MainWindow()
	{
		this.InitializeComponent();
		// Reuses the collapse handler with null arguments, which it never reads, so the window
		// opens compact.
		this.ShowLessButton_Click(null, null);
	}

	private void ShowMoreButton_Click(object sender, RoutedEventArgs e)
	{
		this.ShowLessButton.Visibility = Visibility.Visible;
		this.ShowMoreButton.Visibility = Visibility.Collapsed;
		this.MoreInformation.Visibility = Visibility.Visible;
		this.Width = bigWindowSize.X;
		this.Height = bigWindowSize.Y;
	}

	private void ShowLessButton_Click(object sender, RoutedEventArgs e)
	{
		this.ShowLessButton.Visibility = Visibility.Collapsed;
		this.ShowMoreButton.Visibility = Visibility.Visible;
		this.MoreInformation.Visibility = Visibility.Collapsed;
		this.Width = smallWindowSize.X;
		this.Height = smallWindowSize.Y;
	}

	private void CrashReportMenuItem_Selected(object sender, RoutedEventArgs e)
	{
		this.systemInformationsItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		// Thickness takes left, top, right and bottom, so a bottom of 0 drops only the lower edge
		// of the selected item.
		this.crashReportMenuItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 0d);
		this.logItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.privacyPolicyItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
	}

	private void LogItem_Selected(object sender, RoutedEventArgs e)
	{
		this.systemInformationsItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.crashReportMenuItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.logItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 0d);
		this.privacyPolicyItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
	}

	private void SystemInformationsItem_Selected(object sender, RoutedEventArgs e)
	{
		this.systemInformationsItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 0d);
		this.crashReportMenuItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.logItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.privacyPolicyItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
	}

	private void PrivacyPolicyItem_Selected(object sender, RoutedEventArgs e)
	{
		this.systemInformationsItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.crashReportMenuItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.logItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 1.0d);
		this.privacyPolicyItem.BorderThickness = new Thickness(1.0d, 1.0d, 1.0d, 0d);
	}

	private void DialogHost_DialogClosing(object sender, DialogClosingEventArgs eventArgs)
	{
		// Any dialog closing ends the process; the null check skips the call when there is no
		// current Application.
		Application.Current?.Shutdown();
	}
}
