/*
 * Turns global keyboard events and dictaphone button signals into two application events: toggling
 * the microphone and toggling the text field lock. The constructor runs on the WPF dispatcher.
 * There it loads both shortcut lists from the stored settings, drops text field lock shortcuts
 * that conflict with microphone shortcuts, and creates the keyboard hook. Key-down events raise a
 * toggle once per press, using a "pressed" list as a latch that key-up clears. The hotkey selector
 * methods pause all matching while a shortcut is being edited. The edit methods change the lists
 * and raise change events.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using WindowsInput.Native;
using WK.Libraries.HotkeyListenerNS;
using Microsoft.Extensions.Logging;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service
{
    public class HotKeysHandler
    {
        // "Control + Space"
        public const string DefaultShortCut = "Control + Space";
        // "Control + Shift + X"
        public const string DefaultTextFieldLockShortcut = "Control + Shift + X";
        /// <summary>
        /// Returns the live list, not a copy, so later edits through the add, update and delete
        /// methods are visible to holders of this view.
        /// </summary>
        public IReadOnlyList<Hotkey> Hotkeys => hotkeys;
        public IReadOnlyList<Hotkey> TextFieldLockHotkeys => textFieldLockHotkeys;
        public event EventHandler? OnToggleMicrophone;
        public event EventHandler? OnToggleTextFieldLock;
        public event EventHandler? OnShorcutsChanged;
        public event EventHandler? OnTextFieldLockShortcutsChanged;

        private readonly HotkeySelectorWPF hotkeySelector = new();
        /// <summary>
        /// Latch for text field lock shortcuts that are currently held; a shortcut is in here from
        /// its key-down until its key-up.
        /// </summary>
        private readonly List<Hotkey> textFieldLockHotkeysPressed = new();
        private List<Hotkey> textFieldLockHotkeys = new();
        /// <summary>
        /// Latch for microphone shortcuts that are currently held, so key auto-repeat does not
        /// toggle again until the key is released.
        /// </summary>
        private List<Hotkey> hotkeysPressed = new();
        /// <summary>
        /// While true, the keyboard handler returns at once, so typing a new shortcut into the
        /// selector does not fire the old one.
        /// </summary>
        private bool IsHotKeySelectorEnabled;
        /// <summary>
        /// Starts with only the default shortcut; it stays the only entry when the stored settings
        /// have no hotkey list.
        /// </summary>
        private List<Hotkey> hotkeys = new List<Hotkey>() { new Hotkey(DefaultShortCut) };

        public HotKeysHandler(
            StoredUserSettings userSettings,
            PhilipsSpeechMikeHotKeyListener philipsSpeechMikeHotKeyListener,
            OlympusHotKeyListener olympusHotKeyListener,
            GrundigHotKeyListener grundigHotKeyListener,
            ILogger<HotKeysHandler> logger)
        {
            this.philipsSpeechMikeHotKeyListener = philipsSpeechMikeHotKeyListener;
            this.olympusHotKeyListener = olympusHotKeyListener;
            this.grundigHotKeyListener = grundigHotKeyListener;
            this.logger = logger;

            // HotKeyListener innehåller WK.Libraries.HotkeyListenerNS.HotkeyListener som
            // registrerar Windows hotkeys, måste köras dispatcher-thread i Windows UI-tråden med
            // parameter styrd av sett hotkey-parameter eftersom den parameter ska vara tillgänglig
            // även när SunWin inte har UI för tillfället (och då ska "standard" hotkey gälla förstås 
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // A non-null stored list replaces the default, even if every entry is blank, which
                // leaves the microphone list empty.
                if (userSettings.Hotkeys is not null)
                {
                    hotkeys.Clear();
                    foreach (var setting in userSettings.Hotkeys)
                    {
                        if (!string.IsNullOrWhiteSpace(setting))
                        {
                            hotkeys.Add(new Hotkey(setting));
                        }
                    }
                }

                // Text field lock hotkeys are independent but still avoid toggle-microphone combos.
                var loadedTfl = HotkeyConflicts.LoadTextFieldLockHotkeys(userSettings.TextFieldLockHotkeys);
                // The microphone list is loaded first because it is the reference that text field
                // lock shortcuts are checked against.
                textFieldLockHotkeys = HotkeyConflicts.RemoveConflicts(loadedTfl, hotkeys);
                // Finds dropped entries by comparing the loaded list with the kept one using
                // Hotkey equality, so only removed shortcuts are logged.
                var flDropped = loadedTfl.Where(h => !textFieldLockHotkeys.Contains(h)).ToList();
                if (flDropped.Count > 0)
                {
                    logger.LogInformation(
                        "Dropped conflicting text field lock shortcuts on load: " +
                        string.Join(", ", flDropped));
                }

                // Invoke is synchronous, so this assignment is done before the null check below,
                // unless there was no application or dispatcher and the block never ran.
                globalKeyboardListener = new GlobalKeyboardListener();
            });

            if (globalKeyboardListener is null)
            {
                throw new Exception("Failed to create HotKeysHandler, due to could not create a GlobalKeyboardListener");
            }


            globalKeyboardListener.KeyboardPressed += GlobalKeyboardListener_KeyboardPressed;
            this.philipsSpeechMikeHotKeyListener.OnToggleMicrophone += DictaphoneHotKeyListener_OnToggleMicrophone;
            this.olympusHotKeyListener.OnToggleMicrophone += DictaphoneHotKeyListener_OnToggleMicrophone;
            this.grundigHotKeyListener.OnToggleMicrophone += DictaphoneHotKeyListener_OnToggleMicrophone;
        }

        /// <summary>
        /// All three dictaphone listeners share this handler and raise the same microphone toggle.
        /// It runs on the thread pool so the listener's thread is not held by subscribers.
        /// </summary>
        private void DictaphoneHotKeyListener_OnToggleMicrophone(object? sender, EventArgs e)
        {
            _ = Task.Run(() =>
            {
                OnToggleMicrophone?.Invoke(this, EventArgs.Empty);
            });
        }

        private GlobalKeyboardListener? globalKeyboardListener;
        private readonly PhilipsSpeechMikeHotKeyListener philipsSpeechMikeHotKeyListener;
        private readonly OlympusHotKeyListener olympusHotKeyListener;
        private readonly GrundigHotKeyListener grundigHotKeyListener;
        private readonly ILogger<HotKeysHandler> logger;
        //söker igenom de hotkey som finns för aktuell hotkey
        //vid keydown om made inte redan finns sätts den som keydown och acionen startar/också mikrofonen
        //vid keyup ska den tas bort så mna kan trycka andra gången

        private void GlobalKeyboardListener_KeyboardPressed(object? sender, GlobalKeyboardHookEventArgs e)
        {
            // inga hotkeys bör triggas om hotkey selector är aktiv
            if (IsHotKeySelectorEnabled)
            {
                return;
            }

            // Runs before the microphone loop, so one key event can match shortcuts in both lists.
            HandleTextFieldLockHotkey(e);

            foreach (var hotkey in hotkeys)
            {
                // A repeated key-down from a held key finds the hotkey already in the pressed list
                // and is ignored, so each physical press toggles once.
                if (e.KeyboardState is GlobalKeyboardListener.KeyboardState.KeyDown or GlobalKeyboardListener.KeyboardState.SysKeyDown)
                {
                    if (e.KeyboardData.WinformKey == hotkey.KeyCode
                        && !hotkeysPressed.Contains(hotkey)
                        && HotkeyModifers.IsModifiersPressed(hotkey.Modifiers))
                    {
                        hotkeysPressed.Add(hotkey);              
                        // The text is built here on the hook thread, so the background task never
                        // reads the pressed list while later key events change it.
                        string hotkeysText = string.Join(" ", hotkeysPressed.Select(x => x.ToString()));
                        _ = Task.Run(() =>
                        {
                            logger.LogInformation($"Hotkey event detected \"{hotkeysText}\" toggles microphone");
                            OnToggleMicrophone?.Invoke(this, EventArgs.Empty);
                        });
                        e.Handled = true;
                    }
                }
                else if (e.KeyboardState is GlobalKeyboardListener.KeyboardState.KeyUp or GlobalKeyboardListener.KeyboardState.SysKeyUp)
                {
                    // Key-up checks only the key code, not the modifiers, so releasing the main
                    // key clears the latch even if the modifiers were let go first.
                    if (e.KeyboardData.WinformKey == hotkey.KeyCode && hotkeysPressed.Contains(hotkey))
                    {
                        hotkeysPressed.Remove(hotkey);
                    }
                }
            }
        }

        private void HandleTextFieldLockHotkey(GlobalKeyboardHookEventArgs e)
        {
            // Iterates over a snapshot, so edits to the list made during the loop cannot break the
            // enumeration.
            foreach (var hotkey in textFieldLockHotkeys.ToList())
            {
                if (e.KeyboardData.WinformKey != hotkey.KeyCode)
                {
                    continue;
                }

                // Any release of the key clears the latch, whatever the modifier state.
                if (e.KeyboardState is GlobalKeyboardListener.KeyboardState.KeyUp or GlobalKeyboardListener.KeyboardState.SysKeyUp)
                {
                    textFieldLockHotkeysPressed.Remove(hotkey);
                    continue;
                }

                // Unlike the microphone path, this uses AreExactlyModifiersPressed, and it marks
                // every matching key-down as handled, repeats included, while the toggle fires
                // only on the first one.
                if (e.KeyboardState is GlobalKeyboardListener.KeyboardState.KeyDown or GlobalKeyboardListener.KeyboardState.SysKeyDown
                    && HotkeyModifers.AreExactlyModifiersPressed(hotkey.Modifiers))
                {
                    e.Handled = true;
                    if (!textFieldLockHotkeysPressed.Contains(hotkey))
                    {
                        textFieldLockHotkeysPressed.Add(hotkey);
                        var hotkeyText = hotkey.ToString();
                        _ = Task.Run(() =>
                        {
                            logger.LogInformation($"Hotkey event detected \"{hotkeyText}\" toggles the text field lock");
                            OnToggleTextFieldLock?.Invoke(this, EventArgs.Empty);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Clears both latches so no shortcut held when the selector opens stays marked as pressed.
        /// </summary>
        public void EnableHotKeySelector(System.Windows.Controls.TextBox control, Hotkey hotkey)
        {
            hotkeysPressed.Clear();
            textFieldLockHotkeysPressed.Clear();
            hotkeySelector.Enable(control, hotkey);
            IsHotKeySelectorEnabled = true;
        }
        public void DisableHotKeySelector(System.Windows.Controls.TextBox control)
        {
            hotkeysPressed.Clear();
            hotkeySelector.Disable(control, true);
            IsHotKeySelectorEnabled = false;
        }

        /// <summary>
        /// Replaces the entry in place so its position in the list is kept. An index outside the
        /// list throws before the change event is raised.
        /// </summary>
        public void UpdateHotKey(Hotkey oldHotkey, Hotkey newHotkey, int hotkeyIndex)
        {
            hotkeys.RemoveAt(hotkeyIndex);
            hotkeys.Insert(hotkeyIndex, newHotkey);
            OnShorcutsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes by position only; the hotkey argument plays no part.
        /// </summary>
        public void DeleteHotKey(Hotkey hotkey, int hotkeyIndex)
        {
            hotkeys.RemoveAt(hotkeyIndex);
            OnShorcutsChanged?.Invoke(this, EventArgs.Empty);
        }
        public void AddHotKey(Hotkey hotkey)
        {
            hotkeys.Add(hotkey);
            OnShorcutsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replacing the element keeps the order of the list. A bad index throws before
        /// OnTextFieldLockShortcutsChanged is raised.
        /// </summary>
        public void UpdateTextFieldLockHotKey(Hotkey newHotkey, int hotkeyIndex)
        {
            textFieldLockHotkeys[hotkeyIndex] = newHotkey;
            OnTextFieldLockShortcutsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void DeleteTextFieldLockHotKey(int hotkeyIndex)
        {
            textFieldLockHotkeys.RemoveAt(hotkeyIndex);
            OnTextFieldLockShortcutsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddTextFieldLockHotKey(Hotkey hotkey)
        {
            textFieldLockHotkeys.Add(hotkey);
            OnTextFieldLockShortcutsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes both current lists to HotkeyConflicts together with the kind and index the caller
        /// gives.
        /// </summary>
        public bool IsHotkeyInUse(Hotkey candidate, HotkeyListKind kind, int index)
        {
            return HotkeyConflicts.IsInUse(candidate, kind, index, hotkeys, textFieldLockHotkeys);
        }

        public string Convert(Hotkey hotkey)
        {
            return HotkeyListener.Convert(hotkey);
        }
    }
}
