/*
 * Mouse move action whose X and Y are read as a target or an offset according to Move. Equals and
 * GetHashCode cover Type, Move, X and Y, and CreateCopy duplicates them.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionMouseMove : BaseAction
{
    public MoveType Move { get; set; }

    public double X { get; set; }
    public double Y { get; set; }

    public ActionMouseMove() : base()
    {
        Type = ActionType.MouseMove;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionMouseMove other)
        {
            return false;
        }

        // Coordinates are compared with double ==, so an X or Y of NaN makes an instance unequal
        // even to its own copy.
        return other.Type == this.Type &&
               other.X == this.X &&
               other.Y == this.Y &&
               other.Move == this.Move;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, X, Y, Move);
    }

    public override string ToString()
    {
        return $"{nameof(ActionMouseMove)}: {Move} ({X} , {Y})";
    }

    public ActionMouseMove CreateCopy()
    {
        return new ActionMouseMove()
        {
            Type = Type,
            Move = Move,
            X = X,
            Y = Y
        };
    }
}
