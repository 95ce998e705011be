/*
 * Base for list entries. Name and DisplayName are plain auto properties, while Depth and IsVisible
 * go through SetField, and IsVisible starts true so new entries are shown.
 */
namespace Mibevex.SunWin.Logic.ViewModel
{
    public abstract class SpeechCommandItemViewModel : ViewModelBase
    {
        public virtual string Name { get; set; } = "";

        public virtual string DisplayName { get; set; } = "";

        private int _Depth;
        public int Depth
        {
            get => _Depth;
            set => SetField(ref _Depth, value);
        }

        private bool _IsVisible = true;
        public bool IsVisible
        {
            get => _IsVisible;
            set => SetField(ref _IsVisible, value);
        }
    }
}
