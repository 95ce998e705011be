/*
 * Code-behind for the utterance history view, with only XAML initialization.
 */
using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    public partial class RecognitionUtteranceHistoryView : UserControl
    {
        public RecognitionUtteranceHistoryView()
        {
            InitializeComponent();
        }
    }
}
