namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionTextView.xaml
    /// </summary>
    public partial class SpeechCommandActionTextView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionTextView"/> type.
        /// </summary>
        public SpeechCommandActionTextView()
        {
            // InitializeComponent loads the XAML markup of this view; no code-behind state is kept
            // here.
            this.InitializeComponent();
        }
    }
}
