namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionRunView.xaml
    /// </summary>
    public partial class SpeechCommandActionRunView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionRunView"/> type.
        /// </summary>
        public SpeechCommandActionRunView()
        {
            // InitializeComponent loads the XAML markup of this view; no code-behind state is kept
            // here.
            this.InitializeComponent();
        }
    }
}
