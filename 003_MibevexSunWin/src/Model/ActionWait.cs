/*
 * Holds a wait action with a duration that starts at zero.
 */
using System;

namespace Mibevex.SunWin.Model;

public class ActionWait : BaseAction
{
	public TimeSpan Time { get; set; } = TimeSpan.Zero;

	public ActionWait() : base()
	{
		Type = ActionType.Wait;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not ActionWait eq)
		{
			return false;
		}
		// TimeSpan equality compares ticks, so 1000 ms and one second compare equal.
		return eq.Type == Type &&
			eq.Time == Time;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionWait)}: '{Time}'";
	}

	public ActionWait CreateCopy() => new()
	{
		Type = Type,
		Time = Time,
	};
}
