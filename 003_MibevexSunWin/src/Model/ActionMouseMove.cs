/*
 * Holds a mouse-move action whose X and Y are read as an absolute position or a relative offset,
 * depending on Move.
 */
namespace Mibevex.SunWin.Model;

public class ActionMouseMove : BaseAction
{
	public MoveType Move { get; set; }

	public double X { get; set; }

	public double Y { get; set; }

	public ActionMouseMove() : base()
	{
		Type = ActionType.MouseMove;
	}

	/// <summary>
	/// Coordinates are compared with exact double equality, so 1.0 and 1.0000001 differ.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj is not ActionMouseMove eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.X == X &&
			eq.Y == Y &&
			eq.Move == Move;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionMouseMove)}: {Move} ({X} , {Y})";
	}

	public ActionMouseMove CreateCopy() => new()
	{
		Type = Type,
		Move = Move,
		X = X,
		Y = Y,
	};
}
