using System.Windows;
using System.Windows.Controls;

namespace Mibevex.AudioIn.UI
{
	/// <summary>
	/// Interaction logic for SilenceDetectionSliderUC.xaml
	/// </summary>
	public partial class SilenceDetectionSliderUC : UserControl
	{
		/// <summary>
		/// All behaviour is declared in the XAML.
		/// </summary>
		public SilenceDetectionSliderUC()
		{
			this.InitializeComponent();
		}
	}
}
