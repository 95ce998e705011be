/*
 * Exposes a text action's text for editing, writing each change straight into the wrapped action
 * and notifying the UI; GetActions returns a new action holding that text.
 */
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandActionTextViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionText actionText) : ViewModelBase
    {
        private Mibevex.Sun.Shared.SpeechCommands.ActionText actionText = actionText;

        public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionText.Type;

        public string? Text
        {
            get
            {
                return actionText.Text;
            }
            set
            {
                actionText.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
        {
            return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
            {
                new Mibevex.Sun.Shared.SpeechCommands.ActionText()
                {
                    // A null text is saved as an empty string.
                    Text = actionText.Text ?? ""
                }
            };
        }
    }
}
