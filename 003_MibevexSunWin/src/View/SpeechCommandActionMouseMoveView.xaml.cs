namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandActionMouseMoveView.xaml
    /// </summary>
    public partial class SpeechCommandActionMouseMoveView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandActionMouseMoveView"/> type.
        /// </summary>
        public SpeechCommandActionMouseMoveView()
        {
            // InitializeComponent loads the XAML markup of this view; the view keeps no state of
            // its own in code-behind.
            this.InitializeComponent();
        }
    }
}
