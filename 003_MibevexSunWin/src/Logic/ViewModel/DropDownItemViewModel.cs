/*
 * Pairs an item with a display name for a drop-down list. Name is looked up through Localize when
 * LocalizeName is true and is RawName otherwise, and each change on the localization dictionary
 * raises a Name change so the shown text follows it.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class DropDownItemViewModel<T> : BaseNotifyPropertyChanged
    {
        public DropDownItemViewModel(T Item, string name, bool localizeName = true)
        {
            this.Item = Item;
            this.RawName = name;
            this.LocalizeName = localizeName;
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged +=
                (s, e) => { OnPropertyChanged(nameof(Name)); };
        }

        public T Item { get; set; }

        public string RawName { get; set; }
        public bool LocalizeName { get; }
        /// <summary>
        /// Computed on each read, so it reflects the dictionary at the moment of binding refresh.
        /// </summary>
        public string Name => LocalizeName ? Localize.Value<string>(RawName) : RawName;
    }
}
