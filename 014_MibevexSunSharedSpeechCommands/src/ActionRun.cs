/*
 * Run action holding a nullable Run string and an Arguments string. Equality, hashing and
 * CreateCopy cover Type, Run and Arguments.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionRun : BaseAction
{
    public string? Run { get; set; }

    /// <summary>
    /// Defaults to empty rather than null. Equality uses ordinal, case-sensitive ==, so an
    /// Arguments of "" and one of null are not Equal.
    /// </summary>
    public string Arguments { get; set; } = "";

    public ActionRun() : base()
    {
        Type = ActionType.Run;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionRun other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Run == this.Run &&
               other.Arguments == this.Arguments;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Run, Arguments);
    }

    public override string ToString()
    {
        return $"{nameof(ActionRun)}: '{Run}' '{Arguments}'";
    }

    public ActionRun CreateCopy()
    {
        return new ActionRun()
        {
            Type = Type,
            Run = Run,
            Arguments = Arguments
        };
    }
}
