/*
 * Code-behind that only builds the dialog's content defined in XAML.
 */
using System.Windows.Controls;

namespace Mibevex.SunWin.View {
    public partial class LocalInferenceDialogView : UserControl {
        public LocalInferenceDialogView() {
            InitializeComponent();
        }
    }
}
