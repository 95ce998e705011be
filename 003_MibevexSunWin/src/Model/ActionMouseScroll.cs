/*
 * Holds a mouse-scroll action: an axis from ScrollDirection and a Clicks count to scroll.
 */
namespace Mibevex.SunWin.Model;

public class ActionMouseScroll : BaseAction
{
	public ScrollDirection Direction { get; set; }

	/// <summary>
	/// No range check is made here; any int, including zero or a negative value, is stored as
	/// given.
	/// </summary>
	public int Clicks { get; set; }

	public ActionMouseScroll() : base()
	{
		Type = ActionType.MouseScroll;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not ActionMouseScroll eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Clicks == Clicks &&
			eq.Direction == Direction;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionMouseScroll)}: {Direction} {Clicks}";
	}

	public ActionMouseScroll CreateCopy() => new()
	{
		Type = Type,
		Clicks = Clicks,
		Direction = Direction,
	};
}
