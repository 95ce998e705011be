/*
 * Adds to the shared item base an IsExpanded flag that starts true and is stored through SetField.
 */
namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandFolderViewModel : SpeechCommandItemViewModel
    {
        private bool _IsExpanded = true;

        public bool IsExpanded
        {
            get => _IsExpanded;
            set => SetField(ref _IsExpanded, value);
        }
    }
}
