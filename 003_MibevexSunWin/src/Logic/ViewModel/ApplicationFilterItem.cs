/*
 * Bindable value holding one string and an IsIdentifying flag, raising change notifications
 * through SetField; a null Value is stored as an empty string.
 */
namespace Mibevex.SunWin.Logic.ViewModel
{
    using Mibevex.Sun.Shared.Logic;

    public class ApplicationFilterItem : BaseNotifyPropertyChanged
    {
        private string _Value = string.Empty;
        private bool _IsIdentifying = false;
        
        public string Value
        {
            get => _Value;
            set => SetField(ref _Value, value ?? string.Empty);
        }

        public bool IsIdentifying
        {
            get => _IsIdentifying;
            set => SetField(ref _IsIdentifying, value);
        }
    }
}
