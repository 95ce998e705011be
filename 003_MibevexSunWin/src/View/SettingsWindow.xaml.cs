/*
 * Code-behind for the settings window. Menu selection switches the acoustic pronunciation and
 * local inference view models on and off. Leaving the speech command administration, or closing
 * the window, asks through one Yes/No/Cancel box what to do with unsaved changes. Yes saves, No
 * discards, and Cancel keeps the edits and returns to the administration item.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Set only from the Closed event, so it stays false while Window_Closing cancels a close.
        /// </summary>
        public bool IsClosed { get; private set; }
        public const string DialogHostIdentifier = "SettingsWindowDialogHost";

        public SettingsWindow()
        {
            InitializeComponent();

            Closed += (s, e) => IsClosed = true;
        }

        private MessageBoxResult ShowUnsavedChangesMessageBox()
        {
            // A null localization lookup gives empty text; Yes is the default button.
            return MessageBox.Show(this, Localize.Value<string>("SettingsWindow.Commands.UnsavedChanges.Message") ?? "",
                                   Localize.Value<string>("SettingsWindow.Commands.UnsavedChanges.Title") ?? "",
                                   MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);
        }

        private void MenuListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is not SettingsWindowViewModel vm)
            {
                return;
            }

            // show or hide section view
            if (MenuListBox.SelectedItem == acousticPronunciationMenuItem)
            {
                // Each selection change calls Activate or Deactivate on both section view models,
                // so at most one of them is active at a time.
                vm.AcousticPronunciationViewModel.Activate();
            }
            else
            {
                vm.AcousticPronunciationViewModel.Deactivate();
            }

            // The local inference tab polls its workers only while it is shown.
            if (MenuListBox.SelectedItem == localInferenceItem)
            {
                vm.LocalInferenceViewModel.Activate();
            }
            else
            {
                vm.LocalInferenceViewModel.Deactivate();
            }

            // Staying on or returning to the administration item needs no unsaved-changes check.
            if (MenuListBox.SelectedItem == speechCommandsAdministrationMenuItem)
            {
                return;
            }

            // show unsaved changes dialog on leaving the management
            if (vm.ContainsUnsavedChanges())
            {
                // The check runs on any move to another item while changes are pending. Setting
                // SelectedItem back raises this handler again, and that second call stops at the
                // administration check above.
                var messageBoxResult = ShowUnsavedChangesMessageBox();
                switch (messageBoxResult)
                {
                    case MessageBoxResult.Yes:
                        // Yes saves the changes but still returns the user to the administration
                        // item.
                        vm.SaveUnsavedChanges();
                        MenuListBox.SelectedItem = speechCommandsAdministrationMenuItem;
                        return;
                    case MessageBoxResult.No:
                        vm.DiscardUnsavedChanges();
                        return;
                    default:
                        // Cancel, or dismissing the box, keeps the edits and undoes the menu move.
                        MenuListBox.SelectedItem = speechCommandsAdministrationMenuItem;
                        return;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DataContext is not SettingsWindowViewModel vm)
            {
                return;
            }

            if (vm.ContainsUnsavedChanges())
            {
                var messageBoxResult = ShowUnsavedChangesMessageBox();
                switch (messageBoxResult)
                {
                    case MessageBoxResult.Yes:
                        vm.SaveUnsavedChanges();
                        MenuListBox.SelectedItem = speechCommandsAdministrationMenuItem;
                        // The close is cancelled after saving, so the window stays open on the
                        // administration item.
                        e.Cancel = true;
                        return;
                    case MessageBoxResult.No:
                        vm.DiscardUnsavedChanges();
                        return;
                    default:
                        MenuListBox.SelectedItem = speechCommandsAdministrationMenuItem;
                        e.Cancel = true;
                        return;
                }
            }
        }
    }
}
