/*
 * Holds a process-run action: the Run target and its Arguments string, both compared and copied as
 * plain strings.
 */
namespace Mibevex.SunWin.Model;

public class ActionRun : BaseAction
{
	public string? Run { get; set; }

	/// <summary>
	/// Starts empty; an assigned null is kept, and Equals then treats null and empty as different.
	/// </summary>
	public string? Arguments { get; set; } = "";

	public ActionRun() : base()
	{
		Type = ActionType.Run;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not ActionRun eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Run == Run &&
			eq.Arguments == Arguments;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionRun)}: '{Run}' '{Arguments}'";
	}

	public ActionRun CreateCopy() => new()
	{
		Type = Type,
		Run = Run,
		Arguments = Arguments,
	};
}
