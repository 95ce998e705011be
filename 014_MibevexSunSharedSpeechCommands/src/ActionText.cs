/*
 * Text action holding one string. Equality, hashing, ToString and CreateCopy all read it through
 * the Text getter.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionText : BaseAction
{
    public string Text
    {
        get
        {
            // A null assigned through the setter is read back as "", so Equals, GetHashCode and
            // ToString never see null, and a null-text action equals an empty-text one.
            if (_Text == null)
            {
                return "";
            }
            return _Text;
        }
        set => _Text = value;
    }

    private string _Text = "";

    public ActionText() : base()
    {
        Type = ActionType.Text;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionText other)
        {
            return false;
        }

        return other.Type == this.Type &&
               other.Text == this.Text;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Text);
    }

    public override string ToString()
    {
        return "ActionText: '" + Text + "'";
    }

    public ActionText CreateCopy()
    {
        return new ActionText()
        {
            Type = Type,
            Text = Text
        };
    }
}
