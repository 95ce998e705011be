/*
 * Code-behind for shortcut editing rows. Typed characters are swallowed, and when keyboard focus
 * leaves a row's grid, the pending edit in that row's ShortcutViewModel is discarded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Mibevex.SunWin.Logic.ViewModel;

namespace Mibevex.SunWin.View
{
    public partial class ShortcutAdministrationView : UserControl
    {
        public ShortcutAdministrationView()
        {
            InitializeComponent();
        }

        private void ShortcutControl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking text input as handled keeps typed characters out of the shortcut text box.
            e.Handled = true;
        }

        private void ShortcutGrid_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not bool)
            {
                return;
            }

            // Only focus loss matters; gaining focus within the grid does nothing.
            if ((bool)e.NewValue == true)
            {
                return;
            }

            if (sender is not Grid grid)
            {
                return;
            }

            // If any lookup fails, the pending edit is left untouched.
            if (UIChildFinder.FindChild<TextBox>(grid, "ShortcutControl") is not TextBox ShortcutControl)
            {
                return;
            }

            if (ShortcutControl.DataContext is not ShortcutViewModel shortcutViewModel)
            {
                return;
            }

            shortcutViewModel.DiscardEditedShortcut(ShortcutControl);
        }
    }
}
