using Mibevex.Sun.TextBoxReader.Core;
using System;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.Sun.TextBoxReader.WindowsMessages;

/// <summary>
/// Reads a classic edit control with window messages: WM_GETTEXT for the text and EM_GETSEL for
/// the caret, which is the start of the selection (where inserted text lands).
/// </summary>
public class WindowsMessagesTextReader : ITextBoxReader
{
    public TextBoxResult GetTextBox()
    {
        try
        {
            var (hwnd, processId) = FocusedWindow.Get();
            if (hwnd == IntPtr.Zero || !FocusedWindow.IsEditControl(hwnd))
            {
                return new TextBoxResult { FoundResult = false, NativeWindowHandle = hwnd, ProcessId = processId, Log = "The focused window is not an edit control" };
            }

            var text = WindowsMessagesPersistantTextControl.GetText(hwnd);
            var (start, _) = WindowsMessagesPersistantTextControl.GetSelection(hwnd);
            return new TextBoxResult
            {
                FoundResult = true,
                Text = text,
                Caret = Math.Clamp(start, 0, text.Length),
                ProcessId = processId,
                ProcessName = FocusedWindow.GetProcessName(processId),
                NativeWindowHandle = hwnd,
                Log = "Read with WM_GETTEXT and EM_GETSEL"
            };
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
        }
    }
}
