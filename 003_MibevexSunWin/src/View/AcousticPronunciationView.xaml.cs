/*
 * Code-behind for a user control that lets its view model ask the user to confirm a delete in a
 * modal dialog, and that saves an item's text when its text box loses focus. Loaded gives the
 * current view model the ConfirmDeleteAsync callback and calls Activate. Unloaded clears the
 * callback and calls Deactivate. When the DataContext changes, the callback moves to the new view
 * model, but only while the control is loaded, so Loaded does the first hand-over.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;
using MaterialDesignThemes.Wpf;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// AcousticPronunciationView.xaml 的交互逻辑
    /// </summary>
    public partial class AcousticPronunciationView : UserControl
    {
        public AcousticPronunciationView()
        {
            InitializeComponent();
            DataContextChanged += UserControl_DataContextChanged;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is AcousticPronunciationViewModel oldVm)
                oldVm.ConfirmDeleteAsync = null;
            // The IsLoaded check stops a view model from getting the callback before Loaded or
            // after Unloaded. Swapping the view model here does not call Activate or Deactivate.
            if (IsLoaded && e.NewValue is AcousticPronunciationViewModel newVm)
                newVm.ConfirmDeleteAsync = ConfirmDeleteAsync;
        }

        /// <summary>
        /// The method has no await, so it runs synchronously: ShowDialog blocks until the dialog
        /// closes, and the returned task is already complete with the Confirmed result.
        /// </summary>
        private async Task<bool> ConfirmDeleteAsync(AcousticPronunciationItemViewModel item)
        {
            string title   = Localize.Value<string>("AcousticPronunciationView.DeleteConfirmation.Title");
            // The item's Text is passed as the first format argument of the localized message.
            string message = string.Format(Localize.Value<string>("AcousticPronunciationView.DeleteConfirmation.Message"), item.Text);

            // Setting Owner ties the modal dialog to the window that contains this control.
            var confirm = new ConfirmDialog(title, message) { Owner = Window.GetWindow(this) };
            confirm.ShowDialog();
            return confirm.Confirmed;
        }

        private void SavedWordTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext is a single item, while the control's DataContext is the
            // list view model that owns the save command.
            if (sender is not TextBox textBox || textBox.DataContext is not AcousticPronunciationItemViewModel item || DataContext is not AcousticPronunciationViewModel vm)
                return;

            // CanExecute is checked first, so focus loss does nothing when the command rejects the
            // item.
            if (vm.SaveTextCommand.CanExecute(item))
                vm.SaveTextCommand.Execute(item);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is AcousticPronunciationViewModel vm)
            {
                vm.ConfirmDeleteAsync = ConfirmDeleteAsync;
                vm.Activate();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is AcousticPronunciationViewModel vm)
            {
                vm.ConfirmDeleteAsync = null;
                vm.Deactivate();
            }
        }
    }
}
