/*
 * Wait action holding a TimeSpan delay, zero by default. Equality and hashing use Type and Time,
 * and CreateCopy duplicates them.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionWait : BaseAction
{
    /// <summary>
    /// TimeSpan compares by ticks, so equal durations built in different units are Equal. Negative
    /// values are not rejected here.
    /// </summary>
    public TimeSpan Time { get; set; } = TimeSpan.Zero;

    public ActionWait() : base()
    {
        Type = ActionType.Wait;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionWait other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Time == this.Time;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Time);
    }

    public override string ToString()
    {
        return $"{nameof(ActionWait)}: '{Time}'";
    }

    public ActionWait CreateCopy()
    {
        return new ActionWait()
        {
            Type = Type,
            Time = Time
        };
    }
}
