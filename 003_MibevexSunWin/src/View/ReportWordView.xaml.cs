/*
 * Code-behind that toggles the privacy policy section of the report view.
 */
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace Mibevex.SunWin.View;

public partial class ReportWordView : UserControl
{
    public ReportWordView() => InitializeComponent();

    private void ShowHidePrivacyPolicy_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // Collapsed, unlike Hidden, also frees the section's layout space, so the view shrinks
        // while the section is closed.
        PrivacyPolicy.Visibility = PrivacyPolicy.Visibility == Visibility.Visible
                                                            ? Visibility.Collapsed
                                                            : Visibility.Visible;
    }
}
