namespace Mibevex.SunWin.Logic.ViewModel;

/// <summary>
/// Content for a local-inference modal dialog with a confirm button and an optional cancel button.
/// </summary>
public sealed record LocalInferenceDialogViewModel(
    string Title,
    string Message,
    string ConfirmText,
    string? CancelText,
    bool IsDestructive = false,
    bool IsError = false)
{
    /// <summary>True when a cancel button text is given.</summary>
    public bool HasCancel => CancelText is not null;
}
