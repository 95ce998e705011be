/*
 * Holds a mouse-button action that combines a MousepressTypes value with an XButton number.
 */
namespace Mibevex.SunWin.Model;

public class ActionMousepress: BaseAction
{
	public MousepressTypes Mouse { get; set; }

	/// <summary>
	/// Stored for every press kind and compared in Equals, even when Mouse is not one of the X
	/// variants.
	/// </summary>
	public int XButton { get; set; }

	public ActionMousepress() : base()
	{
		Type = ActionType.Mousepress;
	}

	public override bool Equals(object? obj)
	{
		if (obj is not ActionMousepress eq)
		{
			return false;
		}
		return eq.Type == Type &&
			eq.Mouse == Mouse &&
			eq.XButton == XButton;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override string ToString()
	{
		return $"{nameof(ActionMousepress)}: {Mouse} (XButton: {XButton})";
	}

	public ActionMousepress CreateCopy() => new()
	{
		Type = Type,
		Mouse = Mouse,
		XButton = XButton,
	};
}
