namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TextTransferView.xaml.
    /// </summary>
    public partial class TextTransferView : UserControl
    {
        public TextTransferView()
        {
            // The three dropdowns are declared in XAML; this class wires no handlers.
            this.InitializeComponent();
        }
    }
}
