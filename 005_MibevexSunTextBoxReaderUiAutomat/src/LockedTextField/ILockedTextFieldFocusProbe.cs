namespace Mibevex.Sun.TextBoxReader.LockedTextField;

/// <summary>
/// Tells whether the locked text field has the keyboard focus.
/// </summary>
public interface ILockedTextFieldFocusProbe
{
    bool IsFocused();
}
