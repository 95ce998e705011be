/*
 * Edits a single mouse-scroll action by splitting its signed click count into a positive count and
 * one of four on-screen directions. The constructor reads the wrapped action once and derives
 * Clicks and Direction from its axis and sign. After that, the two properties live only in this
 * view model and are not written back. GetActions builds a new action from them, turning the
 * direction back into an axis and a sign.
 */
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandActionMouseScrollViewModel : ViewModelBase
    {
        /// <summary>
        /// Read only in the constructor and for Type; edits go to the two fields below instead.
        /// </summary>
        private readonly Mibevex.Sun.Shared.SpeechCommands.ActionMouseScroll actionMouseScroll;

        public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionMouseScroll.Type;
        private UiScrollDirection _uiScrollDirection;

        public UiScrollDirection Direction
        {
            get => _uiScrollDirection;
            set
            {
                _uiScrollDirection = value;
                OnPropertyChanged(nameof(Direction));
            }
        }

        private int _clicks;

        public int Clicks
        {
            get => _clicks;
            set
            {
                _clicks = value;
                OnPropertyChanged(nameof(Clicks));
            }
        }

        public List<UiScrollDirection> PossibleScrollDirections { get; } = SpeechCommandPossibleOptions.GetScrollDirectionOptions();

        public SpeechCommandActionMouseScrollViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionMouseScroll actionMouseScroll)
        { 
            this.actionMouseScroll = actionMouseScroll;
            // The sign is dropped here and carried by Direction instead. For example, Vertical
            // with -2 gives Clicks 2 and Direction Down. Math.Abs throws OverflowException for
            // int.MinValue.
            Clicks = Math.Abs(actionMouseScroll.Clicks);

            // Zero clicks on Horizontal maps to Right, while zero clicks on Vertical maps to Down. Either way
            // GetActions writes back 0.
            if (actionMouseScroll.Direction == ScrollDirection.Horizontal && actionMouseScroll.Clicks >= 0)
            {
                Direction = UiScrollDirection.Right;
            }
            else if (actionMouseScroll.Direction == ScrollDirection.Horizontal && actionMouseScroll.Clicks < 0)
            {
                Direction = UiScrollDirection.Left;
            }
            else if (actionMouseScroll.Direction == ScrollDirection.Vertical && actionMouseScroll.Clicks > 0)
            {
                Direction = UiScrollDirection.Up;
            }
            else if (actionMouseScroll.Direction == ScrollDirection.Vertical && actionMouseScroll.Clicks <= 0)
            {
                Direction = UiScrollDirection.Down;
            }
        }

        /// <summary>
        /// Inverts the constructor mapping. Left and Right go to Horizontal, Up and Down go to Vertical, and Left
        /// and Down negate the count. For example, Left with 3 clicks becomes Horizontal with -3.
        /// </summary>
        public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
        {
            return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
            {
                new Mibevex.Sun.Shared.SpeechCommands.ActionMouseScroll()
                {
                    Direction = Direction == UiScrollDirection.Left || Direction == UiScrollDirection.Right ? ScrollDirection.Horizontal : ScrollDirection.Vertical,
                    Clicks = Direction == UiScrollDirection.Left || Direction == UiScrollDirection.Down ? -Clicks : Clicks,
                }
            };
        }
    }
}
