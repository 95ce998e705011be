/*
 * Keeps two editable rows of hotkeys, one for dictation and one for text-field lock. Both are
 * rebuilt from HotKeysHandler whenever it raises either of its change events. It also exposes the
 * dictaphone enable flags stored on UserInformation, plus the initialization results from the
 * three dictaphone listeners. Each row receives a shared check for whether any row in either list
 * is being edited, which limits editing to one row at a time. Each row also receives a callback
 * that sets its list's "in use" flag. When any row enters or leaves edit mode, every row in both
 * lists re-queries whether Edit and Delete are available.
 */
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using System;
using System.Collections.Generic;
using WK.Libraries.HotkeyListenerNS;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class ShortcutAdministrationViewModel : ViewModelBase
    {
        private readonly HotKeysHandler shortcutHandler;
        private readonly UserInformation userInformation;
        private readonly PhilipsSpeechMikeHotKeyListener philipsSpeechMikeHotKeyListener;
        private readonly OlympusHotKeyListener olympusHotKeyListener;
        private readonly GrundigHotKeyListener grundigHotKeyListener;
        /// <summary>
        /// Both lists are replaced as a whole through their setters by UpdateShortcuts, never
        /// edited in place.
        /// </summary>
        private List<ShortcutViewModel> _Shortcuts = new List<ShortcutViewModel>();
        private List<ShortcutViewModel> _TextFieldLockShortcuts = new List<ShortcutViewModel>();
        /// <summary>
        /// Flags behind the "shortcut in use" messages. A row's reportConflict callback sets them.
        /// They are cleared when adding a hotkey, entering edit mode, saving a real change or
        /// deleting.
        /// </summary>
        private bool _ShowDictationShortcutInUse;
        private bool _ShowTextFieldLockShortcutInUse;

        public ShortcutAdministrationViewModel(
            HotKeysHandler shortcutHandler,
            UserInformation userInformation,
            PhilipsSpeechMikeHotKeyListener philipsSpeechMikeHotKeyListener,
            OlympusHotKeyListener olympusHotKeyListener,
            GrundigHotKeyListener grundigHotKeyListener
        )
        {
            this.shortcutHandler = shortcutHandler;
            this.userInformation = userInformation;
            this.philipsSpeechMikeHotKeyListener = philipsSpeechMikeHotKeyListener;
            this.olympusHotKeyListener = olympusHotKeyListener;
            this.grundigHotKeyListener = grundigHotKeyListener;
            // Listener notifications are re-raised unchanged, so pass-through properties such as
            // GrundigInitializationException refresh only when the listener raises that same name.
            this.olympusHotKeyListener.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            this.grundigHotKeyListener.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            AddShortcutCommand = new RelayCommand(AddShortcut);
            AddTextFieldLockShortcutCommand = new RelayCommand(AddTextFieldLockShortcut);

            // Both events route to the same handler, so a change to either list rebuilds both.
            shortcutHandler.OnTextFieldLockShortcutsChanged += ShortcutHandler_OnShorcutsChanged;
            shortcutHandler.OnShorcutsChanged += ShortcutHandler_OnShorcutsChanged;
            this.philipsSpeechMikeHotKeyListener.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            userInformation.PropertyChanged += UserInformation_PropertyChanged;
            // Initial build so the rows reflect the handler's current hotkeys before any change
            // event arrives.
            UpdateShortcuts();
        }

        /// <summary>
        /// Only the dictaphone flags are forwarded; other UserInformation changes are ignored. The
        /// three device flags also raise IsAnyDictaphoneEnabled because it is computed from them.
        /// Push-to-talk does not feed into it, so it raises only its own name.
        /// </summary>
        private void UserInformation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(UserInformation.EnablePhilipsSpeechMike):
                case nameof(UserInformation.EnableOlympus):
                case nameof(UserInformation.EnableGrundig):
                    OnPropertyChanged(e.PropertyName);
                    OnPropertyChanged(nameof(IsAnyDictaphoneEnabled));
                    break;

                case nameof(UserInformation.EnableDictaphonePushToTalk):
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// The Enable setters write through to UserInformation; their change notification arrives
        /// back through UserInformation_PropertyChanged.
        /// </summary>
        public bool EnableGrundig
        {
            get => userInformation.EnableGrundig;
            set => userInformation.EnableGrundig = value;
        }
        public Exception GrundigInitializationException => grundigHotKeyListener.GrundigInitializationException;
        public bool IsGrundigAdapterServerInstalled => grundigHotKeyListener.IsGrundigAdapterServerInstalled;

        public bool EnableOlympus
        {
            get => userInformation.EnableOlympus;
            set => userInformation.EnableOlympus = value;
        }
        public Exception OlympusInitializationException => olympusHotKeyListener.OlympusInitializationException;

        public bool EnablePhilipsSpeechMike
        {
            get => userInformation.EnablePhilipsSpeechMike;
            set => userInformation.EnablePhilipsSpeechMike = value;
        }
        public bool EnableDictaphonePushToTalk
        {
            get => userInformation.EnableDictaphonePushToTalk;
            set => userInformation.EnableDictaphonePushToTalk = value;
        }
        /// <summary>
        /// Computed on each read; for example, enabling only Olympus makes this true.
        /// </summary>
        public bool IsAnyDictaphoneEnabled => userInformation.EnablePhilipsSpeechMike || userInformation.EnableOlympus || userInformation.EnableGrundig;
        public List<ShortcutViewModel> Shortcuts 
        {
            get => _Shortcuts;
            set => SetField(ref _Shortcuts, value);
        }
        public Exception PhilipsSpeechMikeInitializationException => philipsSpeechMikeHotKeyListener.PhilipsSpeechMikeInitializationException;

        public List<ShortcutViewModel> TextFieldLockShortcuts
        {
            get => _TextFieldLockShortcuts;
            set => SetField(ref _TextFieldLockShortcuts, value);
        }

        public bool ShowDictationShortcutInUse
        {
            get => _ShowDictationShortcutInUse;
            set => SetField(ref _ShowDictationShortcutInUse, value);
        }

        public bool ShowTextFieldLockShortcutInUse
        {
            get => _ShowTextFieldLockShortcutInUse;
            set => SetField(ref _ShowTextFieldLockShortcutInUse, value);
        }

        public RelayCommand AddShortcutCommand { get; }
        public RelayCommand AddTextFieldLockShortcutCommand { get; }

        /// <summary>
        /// Adds a fixed default key and does not touch the rows itself; they change only when the
        /// handler raises OnShorcutsChanged.
        /// </summary>
        public void AddShortcut(object o)
        {
            ClearConflictMessages();
            shortcutHandler.AddHotKey(new Hotkey("Control + Space"));
        }

        /// <summary>
        /// Same pattern as AddShortcut, with a different default key and the text-field lock list.
        /// </summary>
        public void AddTextFieldLockShortcut(object o)
        {
            ClearConflictMessages();
            shortcutHandler.AddTextFieldLockHotKey(new Hotkey("Control + Shift + X"));
        }

        private void ClearConflictMessages()
        {
            ShowDictationShortcutInUse = false;
            ShowTextFieldLockShortcutInUse = false;
        }

        private void ShortcutHandler_OnShorcutsChanged(object sender, EventArgs e)
        {
            UpdateShortcuts();
        }

        public void UpdateShortcuts()
        {
            // Each list's callback targets its own flag, so a conflict found in the dictation rows
            // shows only the dictation message.
            Shortcuts = CreateShortcuts(shortcutHandler.Hotkeys, HotkeyListKind.Dictation, conflict => ShowDictationShortcutInUse = conflict);
            TextFieldLockShortcuts = CreateShortcuts(shortcutHandler.TextFieldLockHotkeys, HotkeyListKind.TextFieldLock, conflict => ShowTextFieldLockShortcutInUse = conflict);
        }

        /// <summary>
        /// Each row is given i, its position in the handler's list, and later uses it to update or
        /// delete its hotkey. Rebuilding on every change keeps these positions matching the
        /// handler's list.
        /// </summary>
        private List<ShortcutViewModel> CreateShortcuts(IReadOnlyList<Hotkey> hotkeys, HotkeyListKind kind, Action<bool> reportConflict)
        {
            var result = new List<ShortcutViewModel>();
            for (int i = 0; i < hotkeys.Count; i++)
            {
                // AreAnyShortcutsEditing is passed as a delegate, so each row checks the current
                // rows of both lists at the moment it asks.
                var shortcut = new ShortcutViewModel(shortcutHandler, hotkeys[i], i, kind, AreAnyShortcutsEditing, reportConflict);
                shortcut.PropertyChanged += Shortcut_PropertyChanged;
                result.Add(shortcut);
            }
            return result;
        }

        /// <summary>
        /// Reacts only to a row entering or leaving edit mode. Entering clears any conflict
        /// message. In both cases every row in both lists re-evaluates Edit and Delete, because
        /// AreAnyShortcutsEditing may have flipped.
        /// </summary>
        private void Shortcut_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ShortcutViewModel.IsChangingShortcut))
            {
                if (sender is ShortcutViewModel changed && changed.IsChangingShortcut)
                {
                    ClearConflictMessages();
                }

                foreach (ShortcutViewModel shortcutViewModel in Shortcuts)
                {
                    shortcutViewModel.UpdateCanChangeShortcut();
                }
                foreach (ShortcutViewModel shortcutViewModel in TextFieldLockShortcuts)
                {
                    shortcutViewModel.UpdateCanChangeShortcut();
                }
            }
        }

        /// <summary>
        /// Scans both lists. For example, a dictation row in edit mode also disables Edit and
        /// Delete on every text-field lock row.
        /// </summary>
        private bool AreAnyShortcutsEditing()
        {
            foreach (ShortcutViewModel shortcutViewModel in Shortcuts)
            {
                if (shortcutViewModel.IsChangingShortcut)
                {
                    return true;
                }
            }

            foreach (ShortcutViewModel shortcutViewModel in TextFieldLockShortcuts)
            {
                if (shortcutViewModel.IsChangingShortcut)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
