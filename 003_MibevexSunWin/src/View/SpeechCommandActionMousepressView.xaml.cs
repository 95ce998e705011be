namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionMousepressView.xaml
    /// </summary>
    public partial class SpeechCommandActionMousepressView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionMousepressView"/> Type.
        /// </summary>
        public SpeechCommandActionMousepressView()
        {
            // InitializeComponent loads the XAML markup of this view; the view keeps no state of
            // its own in code-behind.
            this.InitializeComponent();
        }
    }
}
