/*
 * Hosts the privacy policy dialog, which closes itself once the bound PrivacyPolicyViewModel
 * reports completion. A DataContext change moves the PropertyChanged subscription from the old
 * view model to the new one, and each notification is checked on the window's dispatcher; the
 * button closes the window directly.
 */
using System.Windows;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View
{
    public partial class PrivacyPolicyWindow : Window
    {
        /// <summary>
        /// Native window handle; stays zero until Loaded has run, because the interop handle is
        /// read there.
        /// </summary>
        public nint WindowHandlerPtr { get; private set; }

        public PrivacyPolicyWindow()
        {
            InitializeComponent();

            Loaded += Window_Loaded;
            DataContextChanged += PrivacyPolicyWindow_DataContextChanged;
        }

        private void PrivacyPolicyWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued on the window's dispatcher, so the subscription swap runs after this event
            // returns rather than inside it.
            Dispatcher.BeginInvoke(() =>
            {
                if (e.OldValue is PrivacyPolicyViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= PrivacyPolicyViewModel_PropertyChanged;
                }

                if (e.NewValue is PrivacyPolicyViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += PrivacyPolicyViewModel_PropertyChanged;
                }
            });
        }

        private void PrivacyPolicyViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications may arrive on any thread, so the check runs on the UI thread; any
            // property change triggers it, not only PrivacyPolicyCompleted.
            Dispatcher.BeginInvoke(() =>
            {
                if (DataContext is not PrivacyPolicyViewModel viewModel)
                {
                    return;
                }

                if (viewModel.PrivacyPolicyCompleted)
                {
                    Close();
                }
            });
        }
        private void Window_Loaded(object? sender, RoutedEventArgs e)
        {
            Activate();
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            WindowHandlerPtr = helper.Handle;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
