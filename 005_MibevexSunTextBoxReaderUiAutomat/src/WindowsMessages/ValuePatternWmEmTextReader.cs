using Mibevex.Sun.TextBoxReader.Core;
using System;
using System.Windows.Automation;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.Sun.TextBoxReader.WindowsMessages;

/// <summary>
/// Reads the text from the focused element's UI Automation value pattern and the caret from
/// EM_GETSEL on the element's window, for edit controls whose UI Automation provider reports no
/// text pattern.
/// </summary>
public class ValuePatternWmEmTextReader : ITextBoxReader
{
    public TextBoxResult GetTextBox()
    {
        try
        {
            var element = AutomationElement.FocusedElement;
            if (element == null || !element.TryGetCurrentPattern(ValuePattern.Pattern, out var pattern))
            {
                return new TextBoxResult { FoundResult = false, Log = "The focused element has no value pattern" };
            }

            var text = ((ValuePattern)pattern).Current.Value ?? "";
            var hwnd = new IntPtr(element.Current.NativeWindowHandle);
            int? caret = null;
            if (hwnd != IntPtr.Zero && FocusedWindow.IsEditControl(hwnd))
            {
                var (start, _) = WindowsMessagesPersistantTextControl.GetSelection(hwnd);
                caret = Math.Clamp(start, 0, text.Length);
            }

            var processId = element.Current.ProcessId;
            return new TextBoxResult
            {
                FoundResult = true,
                Text = text,
                Caret = caret,
                ProcessId = processId,
                ProcessName = FocusedWindow.GetProcessName(processId),
                NativeWindowHandle = hwnd,
                Log = caret == null ? "Read the value pattern; the element's window answers no EM_GETSEL" : "Read the value pattern and EM_GETSEL"
            };
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
        }
    }
}
