/*
 * Wraps a value for a draggable list, adding a drag flag, a list position number and a Guid
 * identity. Equality and hashing use only that Guid, so two wrappers of the same value are
 * different items, and each wrapper relays its value's change notifications as its own.
 */
using Mibevex.Sun.Shared.Logic;
using System;
using System.ComponentModel;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class DragableItem<T> : BaseNotifyPropertyChanged
    {
        private T _Value;
        private bool _IsBeingDragged;
        private int _NumberInList;

        public T Value
        {
            get => _Value;
            set
            {
                // The old value is unsubscribed before it is replaced, so a value that has left
                // this wrapper no longer raises events here.
                if (Value is INotifyPropertyChanged rawItem)
                {
                    rawItem.PropertyChanged -= NotifyPropertyChanged_PropertyChanged;
                }

                SetField(ref _Value, value);

                if (Value is INotifyPropertyChanged item)
                {
                    item.PropertyChanged += NotifyPropertyChanged_PropertyChanged;
                }
            }
        }

        private void NotifyPropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the value is raised with the literal name "PropertyName", not the
            // name of the property that changed.
            OnPropertyChanged("PropertyName");
        }

        public Guid Id { get; }

        public bool IsBeingDragged
        {
            get => _IsBeingDragged;
            set => SetField(ref _IsBeingDragged, value);
        }

        public int NumberInList
        {
            get => _NumberInList;
            set => SetField(ref _NumberInList, value);
        }

        public DragableItem(T value)
        {
            // Value goes through its setter so a notifying value is subscribed from construction
            // on.
            Value = value;
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Compares only Id, so equality stays stable while Value, IsBeingDragged or NumberInList
        /// change.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DragableItem<T> dragableItem)
            {
                return Id.Equals(dragableItem.Id);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Value?.ToString() ?? ""; 
        }
    }
}
