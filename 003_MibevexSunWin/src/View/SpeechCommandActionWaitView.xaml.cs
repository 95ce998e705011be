namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionWaitView.xaml
    /// </summary>
    public partial class SpeechCommandActionWaitView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionWaitView"/> type.
        /// </summary>
        public SpeechCommandActionWaitView()
        {
            // InitializeComponent loads the XAML markup of this view; no code-behind state is kept
            // here.
            this.InitializeComponent();
        }
    }
}
