/*
 * Code-behind for a WPF user control that forwards a double-click on its text box to the
 * AboutViewModel in its DataContext.
 */
using Mibevex.SunWin.Logic.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Mibevex.SunWin.View
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when the DataContext is not an AboutViewModel.
            if (DataContext is AboutViewModel aboutViewModel)
            {
                aboutViewModel.VersionDoubleClicked();
            }
        }
    }
}
