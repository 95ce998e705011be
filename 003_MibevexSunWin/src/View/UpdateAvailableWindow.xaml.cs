using System.Windows;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Shows the updates UpdateAvailableViewModel offers; closing it declines them.
    /// </summary>
    public partial class UpdateAvailableWindow : Window
    {
        /// <summary>
        /// Stays zero until the window has loaded, because the native handle only exists then.
        /// </summary>
        public nint WindowHandlerPtr { get; private set; }

        public UpdateAvailableWindow()
        {
            InitializeComponent();

            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object? sender, RoutedEventArgs e)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            WindowHandlerPtr = helper.Handle;
        }
    }
}
