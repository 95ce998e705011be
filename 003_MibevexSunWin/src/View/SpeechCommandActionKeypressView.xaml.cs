namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionKeypressView.xaml
    /// </summary>
    public partial class SpeechCommandActionKeypressView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionKeypressView"/> Type.
        /// </summary>
        public SpeechCommandActionKeypressView()
        {
            // InitializeComponent loads the XAML markup of this view; the view keeps no state of
            // its own in code-behind.
            this.InitializeComponent();
        }
    }
}
