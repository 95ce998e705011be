/*
 * Code-behind for the online speech bar view; its click handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
	public partial class SpeechBarOnlineMode : UserControl
	{
		public SpeechBarOnlineMode()
		{
			InitializeComponent();
		}
		private void FocusIsHandled_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
