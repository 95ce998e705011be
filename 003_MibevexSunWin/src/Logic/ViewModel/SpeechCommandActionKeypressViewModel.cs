/*
 * Edits the virtual key of a keypress action: Key reads and writes straight through to the wrapped
 * ActionKeypress, and GetActions returns a new ActionKeypress holding only that key.
 */
using System.Collections.Generic;
using System.Linq;
using WindowsInput.Native;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandActionKeypressViewModel : ViewModelBase
{
    private readonly ActionKeypress actionKeypress;

    public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionKeypress.Type;

    public VirtualKeyCode Key
    {
        get => actionKeypress.Key;
        set
        {
            actionKeypress.Key = value;
            OnPropertyChanged(nameof(Key));
        }
    }

    public SpeechCommandActionKeypressViewModel(ActionKeypress actionKeypress)
    {
        this.actionKeypress = actionKeypress;

        // PossibleKeys is already filled here because property initializers run before the
        // constructor body. A stored non-default key missing from the options is appended so the
        // selection can still show it.
        if (actionKeypress.Key != default && PossibleKeys.Any(x => x == actionKeypress.Key) == false)
            PossibleKeys.Add(actionKeypress.Key);
    }

    public List<VirtualKeyCode> PossibleKeys { get; } = SpeechCommandPossibleOptions.GetVirtualKeysOptions();

    public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
    {
        return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
        {
               new ActionKeypress()
               {
                    Key = this.actionKeypress.Key
               }
        };
    }
}
