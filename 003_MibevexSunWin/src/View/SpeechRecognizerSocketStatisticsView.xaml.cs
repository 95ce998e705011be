/*
 * Code-behind for a statistics user control; its constructor only loads the XAML layout.
 */
namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpeechRecognizerSocketStatisticsView.xaml.
    /// </summary>
    public partial class SpeechRecognizerSocketStatisticsView : UserControl
    {
        public SpeechRecognizerSocketStatisticsView()
        {
            this.InitializeComponent();
        }
    }
}
