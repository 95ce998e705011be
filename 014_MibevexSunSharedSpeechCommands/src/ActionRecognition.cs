namespace Mibevex.Sun.Shared.SpeechCommands;

/// <summary>
/// Recognition holds text handled as recognized speech; it may be null.
/// </summary>
public class ActionRecognition : BaseAction
{
    public string? Recognition { get; set; }

    public ActionRecognition() : base()
    {
        Type = ActionType.Recognition;
    }

    /// <summary>
    /// Compared by ordinal string equality, so case differences make actions unequal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ActionRecognition other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Recognition == this.Recognition;
    }

    /// <summary>
    /// Reference-based hash; Equal instances can hash differently.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return "ActionRecognition: '" + Recognition + "'";
    }

    public ActionRecognition CreateCopy()
    {
        return new ActionRecognition()
        {
            Type = Type,
            Recognition = Recognition
        };
    }
}
