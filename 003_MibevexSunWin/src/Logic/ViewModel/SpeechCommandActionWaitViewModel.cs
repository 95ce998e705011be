/*
 * Edits a wait action's duration as free text in seconds and shows it split into days, hours,
 * minutes, seconds and milliseconds. The Time setter parses the text, writes a valid value into
 * the wrapped action and sets IsTimeValid. It then notifies every derived part, each of which
 * reads from the wrapped action. Invalid input leaves the wrapped duration at its last valid value
 * while the text still shows what was typed.
 */
using Mibevex.Sun.Shared;
using Mibevex.Sun.Shared.SpeechCommands;
using Path = System.IO.Path;


namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandActionWaitViewModel : ViewModelBase
    {
        private readonly Mibevex.Sun.Shared.SpeechCommands.ActionWait actionWait;

        public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionWait.Type;

        private bool _IsTimeValid;

        public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
        {
            return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>
            {
                new Mibevex.Sun.Shared.SpeechCommands.ActionWait
                {
                    Time = actionWait.Time
                }
            };
        }

        public bool IsTimeValid
        {
            get => _IsTimeValid;
            set => SetField(ref _IsTimeValid, value);
        }

        /// <summary>
        /// Upper bound in seconds: 3600 * 24 * 20 = 1,728,000. There is no lower bound here, so
        /// negative numbers pass this check.
        /// </summary>
        public int MaxSleepTime = 3600 * 24 * 20; //20 jours
        private string _Time = "0";
        public string Time
        {
            get => _Time;
            set
            {
                SetField(ref _Time, value);
                // Parsing uses the current culture, so the decimal separator follows the user's
                // settings.
                var res = double.TryParse(_Time, out double val);
                if (res && val <= MaxSleepTime)
                {
                    try
                    {
                        actionWait.Time = TimeSpan.FromSeconds(val);
                        IsTimeValid = true;
                    }
                    catch (OverflowException)
                    {
                        actionWait.Time = TimeSpan.MaxValue;
                        IsTimeValid = false;
                    }
                }
                else
                {
                    IsTimeValid = false;
                }
                OnPropertyChanged(nameof(Time));

                OnPropertyChanged(nameof(Days));
                OnPropertyChanged(nameof(ContainsDays));

                OnPropertyChanged(nameof(Hours));
                OnPropertyChanged(nameof(ContainsHours));

                OnPropertyChanged(nameof(Minutes));
                OnPropertyChanged(nameof(ContainsMinutes));

                OnPropertyChanged(nameof(Seconds));
                OnPropertyChanged(nameof(ContainsSeconds));

                OnPropertyChanged(nameof(Milliseconds));
                OnPropertyChanged(nameof(ContainsMilliseconds));
            }
        }

        public string Days
        {
            // These are components of the duration, not totals. For example, 90061.5 seconds gives
            // 1 day, 1 hour, 1 minute, 1 second and 500 milliseconds.
            get => $"{actionWait.Time.Days}";
        }

        public bool ContainsDays => actionWait.Time.Days > 0;

        public string Hours => $"{actionWait.Time.Hours}";

        public bool ContainsHours => actionWait.Time.Hours > 0;

        public string Minutes => $"{actionWait.Time.Minutes}";

        public bool ContainsMinutes => actionWait.Time.Minutes > 0;

        public string Seconds => $"{actionWait.Time.Seconds}";

        public bool ContainsSeconds => actionWait.Time.Seconds > 0;

        public string Milliseconds => $"{actionWait.Time.Milliseconds}";

        public bool ContainsMilliseconds => actionWait.Time.Milliseconds > 0;

        public SpeechCommandActionWaitViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionWait actionWait)
        {
            // Assigned before Time because the setter writes into actionWait; the round trip
            // through text fills both the text box and IsTimeValid.
            this.actionWait = actionWait;
            Time = actionWait.Time.TotalSeconds.ToString();
        }
    }
}
