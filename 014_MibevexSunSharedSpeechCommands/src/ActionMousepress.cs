/*
 * Mouse button action pairing a MousepressTypes operation with an XButton number. Equality,
 * hashing and CreateCopy all cover Type, Mouse and XButton, so a copy is Equal to its source.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class ActionMousepress : BaseAction
{
    public MousepressTypes Mouse { get; set; }

    /// <summary>
    /// System.Windows.Input.MouseButtonState: 
    /// 1 -> XButton1
    /// 2 -> XButton2
    /// </summary>
    public int XButton { get; set; }

    public ActionMousepress() : base()
    {
        Type = ActionType.Mousepress;
    }

    public override bool Equals(object? obj)
    {
        if (obj is not ActionMousepress other)
        {
            return false;
        }

        // XButton takes part in equality for every Mouse value, so two LeftClick actions that
        // differ only in XButton are not Equal.
        return other.Type == this.Type &&
               other.Mouse == this.Mouse &&
               other.XButton == this.XButton;
    }

    /// <summary>
    /// Hashes the same fields that Equals compares, so Equal instances hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type, Mouse, XButton);
    }

    public override string ToString()
    {
        return $"{nameof(ActionMousepress)}: {Mouse} (XButton: {XButton})";
    }

    public ActionMousepress CreateCopy()
    {
        return new ActionMousepress()
        {
            Type = Type,
            Mouse = Mouse,
            XButton = XButton
        };
    }
}
