/*
 * Hosts the speech command list and a detail area showing the selected command. The list's
 * multi-selection is copied into the collection view model. A private dependency property bound to
 * the selected command updates the detail area. Selection changes are batched into a single
 * Background-priority dispatcher update.
 */
namespace Mibevex.SunWin.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Mibevex.SunWin.Logic.ViewModel;

    /// <summary>
    /// Interactionslogik für SpeechCommandsAdministrationView.xaml
    /// </summary>
    public partial class SpeechCommandsAdministrationView : UserControl
    {
        /// <summary>
        /// True while a detail update is queued on the dispatcher; further changes before it runs
        /// queue nothing new.
        /// </summary>
        private bool isDetailUpdatePending = false;

        /// <summary>
        /// Exists only to get change notifications from the binding set in the constructor; its
        /// callback refreshes the detail presenter.
        /// </summary>
        private static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SpeechCommandsAdministrationView), new PropertyMetadata(null, OnSelectedItemChanged));

        /// <summary>
        /// Erstellt eine neue Instanz vom <see cref="SpeechCommandsAdministrationView"/> type.
        /// </summary>
        public SpeechCommandsAdministrationView()
        {
            this.InitializeComponent();
            // The path is resolved against this control's DataContext.
            this.SetBinding(SelectedItemProperty, new System.Windows.Data.Binding("SelectedSpeechCommandCollection.SelectedSpeechCommand"));
        }

        /// <summary>
        /// Mirrors the list's multi-selection into the collection's SelectedSpeechCommands, which
        /// delete and export act on.
        /// </summary>
        private void SpeechCommandsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only handles lists whose DataContext is a collection view model; any other sender is
            // ignored.
            if (((FrameworkElement)sender).DataContext is not SpeechCommandCollectionViewModel collection)
            {
                return;
            }

            foreach (SpeechCommandItemViewModel item in e.RemovedItems)
            {
                collection.SelectedSpeechCommands.Remove(item);
            }

            foreach (SpeechCommandItemViewModel item in e.AddedItems)
            {
                collection.SelectedSpeechCommands.Add(item);
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (SpeechCommandsAdministrationView)d;

            if (view.isDetailUpdatePending)
            {
                return;
            }

            view.isDetailUpdatePending = true;

            // The queued action reads the property's value when it runs, so a quick change from A
            // to B produces one update showing B. The flag is cleared first, so a change made
            // after this point queues a new update.
            view.Dispatcher.InvokeAsync(() =>
            {
                view.isDetailUpdatePending = false;
                view.ContentPresenter.Content = view.GetValue(SelectedItemProperty);
            }, DispatcherPriority.Background);
        }
    }
}
