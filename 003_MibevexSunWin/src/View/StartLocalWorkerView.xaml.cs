/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for StartLocalWorkerView.xaml.
    /// </summary>
    public partial class StartLocalWorkerView : UserControl
    {
        public StartLocalWorkerView()
        {
            this.InitializeComponent();
        }
    }
}
