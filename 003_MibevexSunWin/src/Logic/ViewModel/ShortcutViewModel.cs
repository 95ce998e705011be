/*
 * One row of a hotkey list. It shows the hotkey's display text and runs edit, save, discard and
 * delete against HotKeysHandler, using its list kind and position. Editing puts the TextBox passed
 * as the command parameter into hotkey-selection mode. Saving reads that box's text and discards
 * it if it is empty or invalid, or if it conflicts with another hotkey, reporting conflicts
 * through the parent's callback. Otherwise it leaves edit mode and writes the new key back. Edit,
 * save and discard return early on a null parameter.
 */
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using System;
using System.Windows.Controls;
using WK.Libraries.HotkeyListenerNS;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class ShortcutViewModel : ViewModelBase
    {
        private string _Shortcut;
        private bool _IsChangingShortcut;
        /// <summary>
        /// Supplied by the parent; it covers every row in both lists, not just this one.
        /// </summary>
        private readonly Func<bool> areAnyShortcutsEditing;
        private readonly HotKeysHandler shortcutHandler;
        /// <summary>
        /// Position of this hotkey within the handler's list for its kind, passed to update and
        /// delete calls.
        /// </summary>
        private readonly int index;
        private readonly HotkeyListKind kind;
        private readonly Action<bool> reportConflict;

        public string Shortcut
        {
            get => _Shortcut;
            set => SetField(ref _Shortcut, value);
        }

        public bool IsChangingShortcut
        {
            get => _IsChangingShortcut;
            set => SetField(ref _IsChangingShortcut, value);
        }

        public Hotkey Hotkey { get; private set; }

        public RelayCommand EditShortcutCommand { get; }
        public RelayCommand SaveShortcutCommand { get; }
        public RelayCommand DiscardShortcutChangesCommand { get; }
        public RelayCommand DeleteShortcutCommand { get; }

        public ShortcutViewModel(HotKeysHandler shortcutHandler, Hotkey hotkey, int index, HotkeyListKind kind, Func<bool> areAnyShortcutsEditing, Action<bool> reportConflict)
        {
            this.shortcutHandler = shortcutHandler;
            Hotkey = hotkey;
            this.index = index;
            this.kind = kind;
            this.reportConflict = reportConflict;
            this.areAnyShortcutsEditing = areAnyShortcutsEditing;

            // Display text comes from the handler's Convert, the same form used for comparisons
            // when saving.
            _Shortcut = shortcutHandler.Convert(hotkey);

            // Edit and Delete are disabled while any row is editing. Save and Discard have no
            // CanExecute condition and guard inside their methods instead.
            EditShortcutCommand = new RelayCommand(StartEditingShortcut, o => !areAnyShortcutsEditing());
            SaveShortcutCommand = new RelayCommand(SaveEditedShortcut);
            DiscardShortcutChangesCommand = new RelayCommand(DiscardEditedShortcut);
            DeleteShortcutCommand = new RelayCommand(Delete, o => !areAnyShortcutsEditing());
        }

        /// <summary>
        /// Called by the parent when any row's editing state changes, so bound buttons re-query
        /// CanExecute.
        /// </summary>
        public void UpdateCanChangeShortcut()
        {
            EditShortcutCommand.InvokeCanExecuteChanged();
            DeleteShortcutCommand.InvokeCanExecuteChanged();
        }

        /// <summary>
        /// The parameter must be this row's TextBox, and any other non-null type makes the cast
        /// throw. The editing check is repeated because the method is public and can be called
        /// without going through the command.
        /// </summary>
        public void StartEditingShortcut(object o)
        {
            if (o == null)
            {
                return;
            }

            if (!areAnyShortcutsEditing())
            {
                IsChangingShortcut = true;
                TextBox tb = (TextBox)o;
                shortcutHandler.EnableHotKeySelector(tb, Hotkey);
                tb.Focus();
            }
        }

        public void SaveEditedShortcut(object o)
        {
            if (!IsChangingShortcut || o == null)
            {
                return;
            }

            TextBox tb = (TextBox)o;
            string newShortcut = tb.Text;

            // Empty text, or text containing "None" or "Unsupported", is treated as no valid key
            // and just cancels the edit.
            if(string.IsNullOrWhiteSpace(newShortcut) || newShortcut.Contains("None") || newShortcut.Contains("Unsupported"))
            {
                DiscardEditedShortcut(o);
                return;
            }

            var newHotkey = new Hotkey(newShortcut);

            // The conflict check runs only when the display text actually changed. For example,
            // re-saving the same "Control + Space" skips IsHotkeyInUse and falls into the
            // no-change branch below.
            if (shortcutHandler.Convert(newHotkey) != shortcutHandler.Convert(Hotkey) && shortcutHandler.IsHotkeyInUse(newHotkey, kind, index))
            {
                // Discarding first restores the old text and leaves edit mode, then the parent's
                // flag is set to show the message.
                DiscardEditedShortcut(o);
                reportConflict(true);
                return;
            }

            // Edit mode ends before the handler update, so the parent re-enables Edit and Delete
            // on all rows.
            IsChangingShortcut = false;
            shortcutHandler.DisableHotKeySelector(tb);
            if (shortcutHandler.Convert(newHotkey) == shortcutHandler.Convert(Hotkey))
            {
                // no change detected
                Shortcut = shortcutHandler.Convert(Hotkey);
                tb.Text = Shortcut;
            }
            else
            {
                // The conflict message is cleared only when a different key is actually stored.
                reportConflict(false);
                // The text-field lock update takes only the new key and position, while the
                // dictation update also receives the old key.
                if(kind == HotkeyListKind.TextFieldLock)
                {
                    shortcutHandler.UpdateTextFieldLockHotKey(newHotkey, index);
                }
                else
                {
                    shortcutHandler.UpdateHotKey(Hotkey, newHotkey, index);
                }
            }
        }

        /// <summary>
        /// Restores the display text from the unchanged Hotkey and leaves selection mode; does
        /// nothing when not editing.
        /// </summary>
        public void DiscardEditedShortcut(object o)
        {
            if (o == null)
            {
                return;
            }

            if (!IsChangingShortcut)
            {
                return;
            }

            TextBox tb = (TextBox)o;
            shortcutHandler.DisableHotKeySelector(tb);
            IsChangingShortcut = false;
            Shortcut = shortcutHandler.Convert(Hotkey);
            tb.Text = Shortcut;
        }

        /// <summary>
        /// Ignores its parameter and is not guarded here, relying on the command's CanExecute. The
        /// row disappears only when the handler's change event makes the parent rebuild the lists.
        /// </summary>
        public void Delete(object o)
        {
            reportConflict(false);
            if(kind == HotkeyListKind.TextFieldLock)
            {
                shortcutHandler.DeleteTextFieldLockHotKey(index);
            }
            else
            {
                shortcutHandler.DeleteHotKey(Hotkey, index);
            }
        }
    }
}
