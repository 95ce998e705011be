namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandDeleteView.xaml
    /// </summary>
    public partial class SpeechCommandDeleteView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandDeleteView"/> type.
        /// </summary>
        public SpeechCommandDeleteView()
        {
            // InitializeComponent loads the XAML markup of this view; no code-behind state is kept
            // here.
            this.InitializeComponent();
        }
    }
}
