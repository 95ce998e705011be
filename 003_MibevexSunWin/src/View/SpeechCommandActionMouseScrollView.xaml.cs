using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Interactionslogik für SpeechCommandActionMouseScrollView.xaml
    /// </summary>
    public partial class SpeechCommandActionMouseScrollView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionMouseScrollView"/> type.
        /// </summary>
        public SpeechCommandActionMouseScrollView()
        {
            // InitializeComponent loads the XAML markup of this view; the view keeps no state of
            // its own in code-behind.
            this.InitializeComponent();
        }
    }
}
