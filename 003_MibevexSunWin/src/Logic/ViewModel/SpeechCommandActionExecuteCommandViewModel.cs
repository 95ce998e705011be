/*
 * Lets the user pick which application command a speech action runs. The choices are the keys of
 * ActiveSpeechCommands.ApplicationExecuteCommands. Choosing a known key rebinds the wrapped
 * ActionExecuteCommand's Execute delegate to that command and stores the key as its Name.
 * GetActions returns a new ActionExecuteCommand that carries the current delegate and name.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandActionExecuteCommandViewModel : ViewModelBase
{
    private readonly Mibevex.Sun.Shared.SpeechCommands.ActionExecuteCommand actionExecuteCommand;
    private readonly ActiveSpeechCommands activeSpeechCommands;

    public SpeechCommandActionExecuteCommandViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionExecuteCommand actionExecuteCommand, ActiveSpeechCommands activeSpeechCommands)
    {
        this.actionExecuteCommand = actionExecuteCommand;
        this.activeSpeechCommands = activeSpeechCommands;

        // Going through the setter rebuilds Execute from the current command list when the stored
        // name is still a key there; otherwise the action keeps its old delegate.
        this.SelectedApplicationCommand = actionExecuteCommand.Name;
    }

    public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionExecuteCommand.Type;

    public IEnumerable<string> ApplicationCommands => activeSpeechCommands.ApplicationExecuteCommands.Keys;

    public string SelectedApplicationCommand
    {
        get => actionExecuteCommand.Name;
        set
        {
            // Names not in ApplicationExecuteCommands, and no name (a new action), are ignored
            // silently, so the selection keeps its previous value.
            if (value != null && activeSpeechCommands.ApplicationExecuteCommands.TryGetValue(value, out var _) == true)
            {
                var command = activeSpeechCommands.ApplicationExecuteCommands[value];
                // The command object is captured now, and CanExecute(null) is checked on each run,
                // so a command that cannot execute is skipped rather than run.
                actionExecuteCommand.Execute = () =>
                {
                    if (command.CanExecute(null))
                        command.Execute(null);
                };
                actionExecuteCommand.Name = value;
                OnPropertyChanged(nameof(SelectedApplicationCommand));
            }
        }
    }

    public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
    {
        return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
        {
               new Mibevex.Sun.Shared.SpeechCommands.ActionExecuteCommand()
               {
                    // The copy gets the same delegate reference that the selection last built, not
                    // a freshly looked-up command.
                    Execute = actionExecuteCommand.Execute,
                    Name = actionExecuteCommand.Name
               }
        };
    }
}
