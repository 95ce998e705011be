/*
 * Wraps a run action so the UI can edit the program to run and its arguments, with each setter
 * writing straight into the wrapped action and raising a change notification. GetActions hands
 * back a new action copied from those two values rather than the wrapped instance.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using System.Windows;
using WindowsInput;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SpeechCommandActionRunViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionRun actionRun) : ViewModelBase
    {
        private Mibevex.Sun.Shared.SpeechCommands.ActionRun actionRun = actionRun;

        public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionRun.Type;

        public string Run
        {
            get
            {
                return actionRun.Run;
            }
            set
            {
                actionRun.Run = value;
                OnPropertyChanged(nameof(Run));
            }
        }

        public string Arguments
        {
            get
            {
                return actionRun.Arguments;
            }
            set
            {
                actionRun.Arguments = value;
                OnPropertyChanged(nameof(Arguments));
            }
        }

        /// <summary>
        /// Returns a copy, so later edits through this view model do not change actions already
        /// returned.
        /// </summary>
        public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
        {
            return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
            {
                new Mibevex.Sun.Shared.SpeechCommands.ActionRun()
                {
                    Run = actionRun.Run,
                    Arguments = actionRun.Arguments,
                }
            };
        }
    }
}
