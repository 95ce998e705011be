using System.Windows.Controls;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// One numbered cell of the mouse grid: its number in the middle of the cell.
    /// </summary>
    public partial class MouseGridNumberView : UserControl
    {
        private const double NumberFontSize = 24;

        public MouseGridNumberView()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => NumberTextBlock.Text;
            set => NumberTextBlock.Text = value;
        }

        /// <summary>
        /// Scales the number, 1 being its normal size.
        /// </summary>
        public void SetScaleNumberSize(double scale)
        {
            NumberTextBlock.FontSize = NumberFontSize * scale;
        }
    }
}
