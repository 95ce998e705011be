/*
 * Holds a text-input action whose Text reads back as empty rather than null.
 */
namespace Mibevex.SunWin.Model;

public class ActionText : BaseAction
{
	/// <summary>
	/// Because the getter maps null to empty, Equals and ToString treat a null assignment the same
	/// as an empty one.
	/// </summary>
	public string Text
	{
		get
		{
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
		if (obj is not ActionText eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Text == Text;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionText)}: '{Text}'";
	}

	public ActionText CreateCopy() => new()
	{
		Type = Type,
		Text = Text,
	};
}
