/*
 * Mouse scroll action giving an axis and a click count. Equality and hashing use Type, Clicks and
 * Direction, and CreateCopy duplicates all three.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionMouseScroll : BaseAction
{
    public ScrollDirection Direction { get; set; }

    /// <summary>
    /// Clicks is a plain int with no range check here, so zero or negative values are stored and
    /// compared as given.
    /// </summary>
    public int Clicks { get; set; }

    public ActionMouseScroll() : base()
    {
        Type = ActionType.MouseScroll;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionMouseScroll other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Clicks == this.Clicks &&
               other.Direction == this.Direction;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Clicks, Direction);
    }

    public override string ToString()
    {
        return $"{nameof(ActionMouseScroll)}: {Direction} {Clicks}";
    }

    public ActionMouseScroll CreateCopy()
    {
        return new ActionMouseScroll()
        {
            Type = Type,
            Clicks = Clicks,
            Direction = Direction
        };
    }
}
