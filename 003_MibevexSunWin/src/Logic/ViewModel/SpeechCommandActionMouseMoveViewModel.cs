/*
 * Edits a mouse-move action. Move, X and Y read and write the wrapped ActionMouseMove directly and
 * raise change notifications, and GetActions copies the three current values into a new
 * ActionMouseMove.
 */
using System.Collections.Generic;
using System.Linq;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandActionMouseMoveViewModel : ViewModelBase
{
    private readonly Mibevex.Sun.Shared.SpeechCommands.ActionMouseMove actionMouseMove;

    public List<Mibevex.Sun.Shared.SpeechCommands.MoveType> PossibleMoveTypes { get; } = SpeechCommandPossibleOptions.GetMouseMoveOptions();

    public SpeechCommandActionMouseMoveViewModel(Mibevex.Sun.Shared.SpeechCommands.ActionMouseMove actionMouseMove)
    {
        this.actionMouseMove = actionMouseMove;

        // The current move type is appended when it is absent from the options, even if it is the
        // default value. The keypress view model, by contrast, skips default keys.
        if (PossibleMoveTypes.Any(x => x == actionMouseMove.Move) == false)
            PossibleMoveTypes.Add(actionMouseMove.Move);
    }

    public Mibevex.Sun.Shared.SpeechCommands.ActionType Type => actionMouseMove.Type;

    public Mibevex.Sun.Shared.SpeechCommands.MoveType Move
    {
        get => actionMouseMove.Move;
        set
        {
            actionMouseMove.Move = value;
            OnPropertyChanged(nameof(Move));
        }
    }

    public double X
    {
        get => actionMouseMove.X;
        set
        {
            actionMouseMove.X = value;
            OnPropertyChanged(nameof(X));
        }
    }

    public double Y
    {
        get => actionMouseMove.Y;
        set
        {
            actionMouseMove.Y = value;
            OnPropertyChanged(nameof(Y));
        }
    }

    public IEnumerable<Mibevex.Sun.Shared.SpeechCommands.BaseAction> GetActions()
    {
        return new List<Mibevex.Sun.Shared.SpeechCommands.BaseAction>()
        {
               new Mibevex.Sun.Shared.SpeechCommands.ActionMouseMove()
               {
                    // Values are read through this view model's properties, which are the wrapped
                    // action's, so the returned action reflects every edit made up to this call.
                    Move = this.Move,
                    X = this.X,
                    Y = this.Y
               }
        };
    }
}
