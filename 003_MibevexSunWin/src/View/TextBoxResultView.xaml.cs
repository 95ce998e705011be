namespace Mibevex.SunWin.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TextBoxResultView.xaml.
    /// </summary>
    public partial class TextBoxResultView : UserControl
    {
        public TextBoxResultView()
        {
            // This screen is declared entirely in its XAML; no handlers here.
            this.InitializeComponent();
        }
    }
}
