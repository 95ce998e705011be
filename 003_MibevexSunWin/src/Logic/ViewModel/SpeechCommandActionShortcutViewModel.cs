/*
 * Edits a keyboard shortcut made of one main key and an ordered list of modifier keys. The key is
 * written straight into the wrapped shortcut. The modifiers are copied at construction into an
 * observable collection of draggable items, which the add, remove and move commands edit; the
 * wrapped shortcut's own modifier list is not updated. GetActions builds a new shortcut from the
 * current key and the collection's values in display order.
 */
using Mibevex.SunWin.Model;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WindowsInput.Native;
using Mibevex.Sun.Shared;
using Mibevex.Sun.Shared.SpeechCommands;
using System.ComponentModel;
using System.Collections.Specialized;
using Mibevex.SunWin.Logic.Command;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandActionShortcutViewModel : ViewModelBase
    {
        private Mibevex.SunWin.Model.ActionShortcut actionShortcut;

        public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionShortcut.Type;

        public VirtualKeyCode Key
        {
            get
            {
                return actionShortcut.Key;
            }
            set
            {
                actionShortcut.Key = value;
                OnPropertyChanged(nameof(Key));
            }
        }

        public List<VirtualKeyCode> PossibleKeys { get; } = SpeechCommandPossibleOptions.GetVirtualKeysOptions();

        public ObservableCollection<DragableItem<VirtualKeyCode>> Modifiers { get; set; } = [];

        /// <summary>
        /// Computed on each read; kept current in the UI by the notification raised in
        /// Modifiers_CollectionChanged.
        /// </summary>
        public bool IsModifiersListEmpty => Modifiers.Count == 0;

        public ICommand AddCommand { get; }

        public ICommand RemoveCommand { get; }

        public ICommand MoveUpCommand { get; }

        public ICommand MoveDownCommand { get; }

        public SpeechCommandActionShortcutViewModel(Mibevex.SunWin.Model.ActionShortcut actionShortcut)
        {
            this.actionShortcut = actionShortcut;

            // A key missing from the offered options is appended so the picker can still show it;
            // default is skipped so an unset key adds no entry.
            if (actionShortcut.Key != default && !PossibleKeys.Any(x => x == actionShortcut.Key))
            {
                PossibleKeys.Add(actionShortcut.Key);
            }

            // Subscribed before the loop so the initial modifiers also go through the handler and
            // get their PropertyChanged hooked.
            Modifiers.CollectionChanged += Modifiers_CollectionChanged;
            foreach (var modifier in actionShortcut.Modifiers)
            {
                Modifiers.Add(new DragableItem<VirtualKeyCode>(modifier));

                if (!PossibleKeys.Any(x => x == modifier))
                {
                    PossibleKeys.Add(modifier);
                }
            }

            AddCommand = new RelayCommand(AddItem);
            RemoveCommand = new RelayCommand(RemoveItem);
            MoveUpCommand = new RelayCommand(MoveItemUp);
            MoveDownCommand = new RelayCommand(MoveItemDown, CanMoveItemDown);
        }

        /// <summary>
        /// Hooks added items and unhooks removed ones, so only items currently in the list forward
        /// their changes here. A Move puts the same item in both NewItems and OldItems; hooking
        /// first and unhooking second leaves it with exactly one subscription.
        /// </summary>
        private void Modifiers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is INotifyPropertyChanged item)
                    {
                        item.PropertyChanged += Action_PropertyChanged;
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is INotifyPropertyChanged item)
                    {
                        item.PropertyChanged -= Action_PropertyChanged;
                    }
                }
            }
            OnPropertyChanged(nameof(Modifiers));
            OnPropertyChanged(nameof(IsModifiersListEmpty));
        }

        /// <summary>
        /// Forwards any property change of a modifier item as a change notification from this view
        /// model.
        /// </summary>
        private void Action_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("PropertyName");
        }

        public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
        {
            return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
            {
                new Mibevex.SunWin.Model.ActionShortcut()
                {
                    Key = this.actionShortcut.Key,
                    Modifiers = [.. Modifiers.Select(x => x.Value)]
                }
            };
        }

        private void AddItem(object parameter)
        {
            // New rows always start as left Control.
            Modifiers.Add(new DragableItem<VirtualKeyCode>(VirtualKeyCode.LCONTROL));
        }

        private void RemoveItem(object parameter)
        {
            // Ignores parameters that are not items of this list.
            if (parameter is DragableItem<VirtualKeyCode> item && Modifiers.Contains(item))
            {
                Modifiers.Remove(item);
            }
        }

        private void MoveItemUp(object parameter)
        {
            if (parameter is DragableItem<VirtualKeyCode> item)
            {
                int index = Modifiers.IndexOf(item);
                // IndexOf gives -1 for an item not in the list, so this check also skips unknown
                // items; the first item cannot move up.
                if (index > 0)
                {
                    Modifiers.Move(index, index - 1);
                }
            }
        }

        private void MoveItemDown(object parameter)
        {
            if (parameter is DragableItem<VirtualKeyCode> item)
            {
                int index = Modifiers.IndexOf(item);
                if (index != -1 && index < Modifiers.Count - 1)
                {
                    Modifiers.Move(index, index + 1);
                }
            }
        }

        /// <summary>
        /// Mirrors the guard in MoveItemDown, so the command is disabled for the last item or an
        /// item not in the list.
        /// </summary>
        private bool CanMoveItemDown(object parameter)
        {
            if (parameter is DragableItem<VirtualKeyCode> item)
            {
                int index = Modifiers.IndexOf(item);
                if (index != -1 && index < Modifiers.Count - 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
