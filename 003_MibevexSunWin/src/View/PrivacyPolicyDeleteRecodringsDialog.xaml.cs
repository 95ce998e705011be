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
            // Only loads the markup: the message, the question and the two buttons that close the
            // dialog with false or true.
            InitializeComponent();
        }
    }
}
