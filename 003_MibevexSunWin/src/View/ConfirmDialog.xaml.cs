using System.Windows;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Asks the user to confirm an action; Confirmed is true only when the confirm button closed it.
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        public bool Confirmed { get; private set; }

        public ConfirmDialog(string title, string message)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            Confirmed = true;
            Close();
        }
    }
}
