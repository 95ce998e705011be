using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Logique d'interaction pour PrivacyPolicyDeleteRecodringsDialog.xaml
    /// </summary>
    public partial class PrivacyPolicyDeleteRecodringsDialog : UserControl
    {
        public PrivacyPolicyDeleteRecodringsDialog()
        {
            // Only loads the markup, which holds a single empty grid.
            InitializeComponent();
        }
    }
}
