/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Interaction logic for DebugEditTextControlSupportView.xaml
    /// </summary>
    public partial class DebugEditTextControlSupportView : UserControl
    {
        public DebugEditTextControlSupportView()
        {
            InitializeComponent();
        }
    }
}
