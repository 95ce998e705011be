using Mibevex.AudioIn.Silence_Detection;
using System.Windows.Controls;

namespace Mibevex.AudioIn.UI
{
	/// <summary>
	/// Interaction logic for VolumeMeterBarUC.xaml
	/// </summary>
	public partial class VolumeMeterBarUC : UserControl
	{
		/// <summary>
		/// All behaviour is declared in the XAML.
		/// </summary>
		public VolumeMeterBarUC()
		{
			this.InitializeComponent();
		}
	}
}
