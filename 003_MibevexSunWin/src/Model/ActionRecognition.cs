/*
 * Stores the recognition value for a recognition action, and compares and copies the action by
 * that single string.
 */
namespace Mibevex.SunWin.Model;

/// <summary>
/// Recognition mode, used for speech commands.
/// </summary>
public class ActionRecognition : BaseAction
{
	public string? Recognition { get; set; }

	public ActionRecognition() : base()
	{
		Type = ActionType.Recognition;
	}

	/// <summary>
	/// String equality is ordinal and case-sensitive, and two null Recognition values compare
	/// equal.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj is not ActionRecognition eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Recognition == Recognition;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionRecognition)}: '{Recognition}'";
	}

	public ActionRecognition CreateCopy() => new()
	{
		Type = Type,
		Recognition = Recognition,
	};
}
