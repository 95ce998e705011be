using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Automation;
using Mibevex.Sun.TextBoxReader.UiAutomation;
using Mibevex.Sun.TextBoxReader.Word;

namespace Mibevex.Sun.TextBoxReader.LockedTextField;

/// <summary>
/// Builds the lock target from the focused UI Automation element, after the text reader has
/// confirmed that the focus is on a readable text field. The persistent control is Word's when
/// Word has the focus, a value pattern control when the element offers a writable value, and a
/// window-message control for a classic edit control.
/// </summary>
public class LockedTextFieldFactory : ILockedTextFieldFactory
{
    private const int GWL_STYLE = -16;
    private const long ES_MULTILINE = 0x0004;

    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
    private static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

    private readonly TextReaderController textReaderController;

    public LockedTextFieldFactory(TextReaderController textReaderController)
    {
        this.textReaderController = textReaderController;
    }

    public LockTarget? TryCreate()
    {
        var textBox = textReaderController.GetTextBox();
        if (!textBox.FoundResult)
        {
            return null;
        }

        var topWindow = UiaFocusTarget.GetForegroundTopWindow();
        AutomationElement? element = null;
        try
        {
            element = AutomationElement.FocusedElement;
        }
        catch (Exception)
        {
        }

        var focusTarget = element != null && element.Current.IsKeyboardFocusable ? new UiaFocusTarget(element, topWindow) : null;
        var control = CreateControl(topWindow, element);
        var processName = textBox.ProcessName;
        if (processName == null)
        {
            try
            {
                using var process = Process.GetProcessById(textBox.ProcessId);
                processName = process.ProcessName;
            }
            catch (Exception)
            {
            }
        }

        return new LockTarget(topWindow, textBox.ProcessId, processName, IsSingleLine(element), focusTarget, control);
    }

    public ILockedTextFieldFocusProbe CreateFocusProbe(LockTarget target)
    {
        return new UiaLockedTextFieldFocusProbe(target);
    }

    private static IPersistentTextControl? CreateControl(IntPtr topWindow, AutomationElement? element)
    {
        try
        {
            return new WordPersistentTextControl(topWindow);
        }
        catch (Exception)
        {
        }

        if (element == null)
        {
            return null;
        }

        try
        {
            if (element.TryGetCurrentPattern(ValuePattern.Pattern, out var pattern) && !((ValuePattern)pattern).Current.IsReadOnly)
            {
                return new ValuePatternPersistentTextControl(element);
            }
            var hwnd = new IntPtr(element.Current.NativeWindowHandle);
            if (hwnd != IntPtr.Zero && GetClassNameOf(hwnd).Contains("edit", StringComparison.OrdinalIgnoreCase))
            {
                return new WindowsMessagesPersistantTextControl(element);
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// A classic edit control says so in its style; otherwise an edit element that offers a value
    /// but no text pattern, or a password field, counts as single-line.
    /// </summary>
    private static bool IsSingleLine(AutomationElement? element)
    {
        if (element == null)
        {
            return false;
        }
        try
        {
            var hwnd = new IntPtr(element.Current.NativeWindowHandle);
            if (hwnd != IntPtr.Zero && GetClassNameOf(hwnd).Contains("edit", StringComparison.OrdinalIgnoreCase))
            {
                return ((long)GetWindowLongPtr(hwnd, GWL_STYLE) & ES_MULTILINE) == 0;
            }
            if (element.Current.IsPassword)
            {
                return true;
            }
            return element.Current.ControlType == ControlType.Edit
                && element.TryGetCurrentPattern(ValuePattern.Pattern, out _)
                && !element.TryGetCurrentPattern(TextPattern.Pattern, out _);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string GetClassNameOf(IntPtr hwnd)
    {
        var className = new StringBuilder(256);
        GetClassName(hwnd, className, className.Capacity);
        return className.ToString();
    }

    private sealed class UiaLockedTextFieldFocusProbe : ILockedTextFieldFocusProbe
    {
        private readonly LockTarget target;

        public UiaLockedTextFieldFocusProbe(LockTarget target)
        {
            this.target = target;
        }

        public bool IsFocused()
        {
            if (target.FocusTarget != null)
            {
                return target.FocusTarget.HasFocus();
            }
            return UiaFocusTarget.GetForegroundTopWindow() == target.TopWindow;
        }
    }
}
