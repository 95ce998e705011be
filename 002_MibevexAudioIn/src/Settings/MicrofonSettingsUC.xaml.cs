/*
 * Code-behind for the microphone settings view: it binds the view to a view model supplied later
 * and forwards the reset button to that model's Reset.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mibevex.AudioIn.Settings
{
    /// <summary>
    /// Interaction logic for MicrofonSettingsUC.xaml
    /// </summary>
    public partial class MicrofonSettingsUC : UserControl
    {
        MicrophoneSettingsVM viewmodel;

        public MicrofonSettingsUC()
        {
            InitializeComponent();
        }

        public void SetViewModel(MicrophoneSettingsVM viewmodel)
        {
            this.viewmodel = viewmodel;

            this.DataContext = viewmodel;
        }

        /// <summary>
        /// Requires SetViewModel to have run first.
        /// </summary>
        private void ResetToDefault_Button_Click(object sender, RoutedEventArgs e)
        {
            viewmodel.Reset();
        }
    }
}
