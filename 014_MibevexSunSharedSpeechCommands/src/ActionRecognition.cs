/*
 * Recognition action holding a nullable recognition string. Equality and hashing use Type and
 * Recognition, and CreateCopy duplicates them.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionRecognition : BaseAction
{
    public string? Recognition { get; set; }

    public ActionRecognition() : base()
    {
        Type = ActionType.Recognition;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionRecognition other)
        {
            return false;
        }

        // String == is ordinal and case-sensitive. Two actions with null Recognition are Equal,
        // and ToString prints a null value as empty quotes.
        return other.Type == this.Type &&
               other.Recognition == this.Recognition;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Recognition);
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
