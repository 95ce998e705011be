namespace Mibevex.Sun.TextBoxReader.LockedTextField;

/// <summary>
/// Captures the text field that has the focus right now.
/// </summary>
public interface ILockedTextFieldFactory
{
    /// <summary>
    /// Null when no readable text field has the focus.
    /// </summary>
    LockTarget? TryCreate();

    ILockedTextFieldFocusProbe CreateFocusProbe(LockTarget target);
}
