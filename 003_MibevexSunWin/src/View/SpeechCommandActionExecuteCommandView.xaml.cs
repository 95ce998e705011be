using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
	/// <summary>
	/// Interaction logic for SpeechCommandActionExecuteCommandView.xaml
	/// </summary>
	public partial class SpeechCommandActionExecuteCommandView : UserControl
	{
		public SpeechCommandActionExecuteCommandView()
		{
			InitializeComponent();
		}
	}
}
