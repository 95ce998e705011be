namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandExportView.xaml
    /// </summary>
    public partial class SpeechCommandExportView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandExportView"/> type.
        /// </summary>
        public SpeechCommandExportView()
        {
            // InitializeComponent loads the XAML markup of this view; no code-behind state is kept
            // here.
            this.InitializeComponent();
        }
    }
}
