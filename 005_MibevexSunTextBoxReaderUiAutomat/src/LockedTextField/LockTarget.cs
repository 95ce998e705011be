using System;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.Sun.TextBoxReader.LockedTextField;

/// <summary>
/// The text field recognitions are locked to: its window, process, focus target and the persistent
/// control that can still read it while it has no focus.
/// </summary>
public sealed class LockTarget
{
    public LockTarget(IntPtr topWindow, int processId, string? processName, bool isSingleLine,
        UiaFocusTarget? focusTarget, IPersistentTextControl? control)
    {
        TopWindow = topWindow;
        ProcessId = processId;
        ProcessName = processName;
        IsSingleLine = isSingleLine;
        FocusTarget = focusTarget;
        Control = control;
    }

    public IntPtr TopWindow { get; }

    public int ProcessId { get; }

    public string? ProcessName { get; }

    /// <summary>
    /// A single-line field turns Enter into "submit", so no line break may be sent to it.
    /// </summary>
    public bool IsSingleLine { get; }

    /// <summary>
    /// Null when the field has no UI Automation element that takes focus; only the window can then
    /// be brought back.
    /// </summary>
    public UiaFocusTarget? FocusTarget { get; }

    public IPersistentTextControl? Control { get; }

    /// <summary>
    /// The field is there as long as its window lives and, where a persistent control holds it,
    /// the control still finds it.
    /// </summary>
    public bool IsAvailable()
    {
        if (FocusTarget != null && !FocusTarget.IsWindowAlive)
        {
            return false;
        }
        if (Control == null)
        {
            return true;
        }
        try
        {
            return Control.GetTextBox().FoundResult;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
