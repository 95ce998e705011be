namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interactionslogik für SpeechCommandsIntroductionView.xaml
    /// </summary>
    public partial class SpeechCommandsIntroductionView : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandsIntroductionView"/> Type.
        /// </summary>
        public SpeechCommandsIntroductionView()
        {
            // InitializeComponent loads the XAML markup of this view; the view keeps no state of
            // its own in code-behind.
            this.InitializeComponent();
        }
    }
}
