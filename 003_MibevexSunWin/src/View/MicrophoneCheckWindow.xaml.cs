using System;
using System.Windows;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Lets the user pick the microphone and test it (MicrophoneCheckViewModel).
    /// </summary>
    public partial class MicrophoneCheckWindow : Window
    {
        /// <summary>
        /// Set when the native window is created, which Show does before it returns.
        /// </summary>
        public IntPtr WindowHandlerPtr { get; private set; }

        public MicrophoneCheckWindow()
        {
            InitializeComponent();

            SourceInitialized += (s, e) => WindowHandlerPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// The button's OkCommand stores the choice; the window closes after it has run.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
