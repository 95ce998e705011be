/*
 * Edits a mouse-press action: Mouse and XButton pass straight through to the wrapped
 * ActionMousepress, and GetActions returns a new ActionMousepress with both values.
 */
using System.Collections.Generic;
using System.Linq;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandActionMousepressViewModel : ViewModelBase
{
    private readonly Mibevex.Sun.Shared.SpeechCommands.ActionMousepress actionMousepress;

    public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionMousepress.Type;

    public Mibevex.Sun.Shared.SpeechCommands.MousepressTypes Mouse
    {
        get => actionMousepress.Mouse;
        set
        {
            actionMousepress.Mouse = value;
            OnPropertyChanged(nameof(Mouse));
        }
    }

    /// <summary>
    /// Any int is accepted and stored as is; no range is checked here.
    /// </summary>
    public int XButton
    {
        get => actionMousepress.XButton;
        set
        {
            actionMousepress.XButton = value;
            OnPropertyChanged(nameof(XButton));
        }
    }


    public SpeechCommandActionMousepressViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionMousepress actionMousepress)
    {
        this.actionMousepress = actionMousepress;
        // The PossibleMousepressTypes initializer has already run, so the list exists. The
        // action's current type is appended if missing, including a default value, so the picker
        // can show what is stored.
        if (PossibleMousepressTypes.Any(x => x == actionMousepress.Mouse) == false)
            PossibleMousepressTypes.Add(actionMousepress.Mouse);
    }

    public List<Mibevex.Sun.Shared.SpeechCommands.MousepressTypes> PossibleMousepressTypes { get; } = SpeechCommandPossibleOptions.GetMousePressOptions();

    public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
    {
        return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
        {
               new Mibevex.Sun.Shared.SpeechCommands.ActionMousepress()
               {
                    // XButton is copied whatever Mouse holds; nothing here ties the two values
                    // together.
                    Mouse = this.Mouse,
                    XButton = this.XButton
               }
        };
    }
}
