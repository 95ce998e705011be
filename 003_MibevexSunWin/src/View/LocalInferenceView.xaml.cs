using System.Windows;
using System.Windows.Controls;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// The local inference tab: its tree selection goes to the view model, and zip files dropped
    /// onto it are installed.
    /// </summary>
    public partial class LocalInferenceView : UserControl
    {
        public LocalInferenceView()
        {
            InitializeComponent();
        }

        private LocalInferenceViewModel? ViewModel => DataContext as LocalInferenceViewModel;

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ViewModel != null)
            {
                ViewModel.SelectedItem = e.NewValue as LocalInferenceTreeItemViewModel;
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            bool canInstall = ViewModel != null && DroppedFiles(e) is { } files && ViewModel.CanInstallFiles(files);
            if (ViewModel != null)
            {
                ViewModel.IsDropTargetActive = canInstall;
            }
            e.Effects = canInstall ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.IsDropTargetActive = false;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.IsDropTargetActive = false;
            if (DroppedFiles(e) is { } files && ViewModel.CanInstallFiles(files))
            {
                ViewModel.InstallDroppedFiles(files);
            }
            e.Handled = true;
        }

        private static string[]? DroppedFiles(DragEventArgs e) =>
            e.Data.GetDataPresent(DataFormats.FileDrop) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
    }
}
