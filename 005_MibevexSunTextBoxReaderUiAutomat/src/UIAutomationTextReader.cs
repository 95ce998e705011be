using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using Mibevex.Sun.TextBoxReader;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

/// <summary>
/// Reads the focused text box through UI Automation. With TextPattern it returns up to 50
/// characters on each side of the caret (the selection start), with the caret relative to that
/// text; with only ValuePattern it returns the whole value and no caret.
/// </summary>
public class UIAutomationTextReader : ITextBoxReader
{
    private const int CharactersAroundCaret = 50;

    public TextBoxResult GetTextBox()
    {
        AutomationElement element;
        try
        {
            element = AutomationElement.FocusedElement;
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = "No focused element: " + ex.Message };
        }

        if (element == null)
        {
            return new TextBoxResult { FoundResult = false, Log = "No focused element." };
        }
        return ReadFromElement(element);
    }

    /// <summary>
    /// Never throws: a UI Automation error gives a result with FoundResult false and the error in
    /// the log.
    /// </summary>
    public static TextBoxResult ReadFromElement(AutomationElement element)
    {
        var log = new StringBuilder();
        var result = new TextBoxResult { FoundResult = false };

        try
        {
            var current = element.Current;
            result.ProcessId = current.ProcessId;
            result.NativeWindowHandle = new IntPtr(current.NativeWindowHandle);
            result.ProcessName = TryGetProcessName(current.ProcessId);
            log.AppendLine($"Element: control type '{current.ControlType?.ProgrammaticName}', class '{current.ClassName}', process '{result.ProcessName}' ({current.ProcessId}).");

            if (element.TryGetCurrentPattern(TextPattern.Pattern, out object textObject) && textObject is TextPattern textPattern)
            {
                var selection = textPattern.GetSelection();
                if (selection != null && selection.Length > 0 && selection[0] != null)
                {
                    var caret = selection[0];

                    var before = caret.Clone();
                    before.MoveEndpointByRange(TextPatternRangeEndpoint.End, caret, TextPatternRangeEndpoint.Start);
                    before.MoveEndpointByUnit(TextPatternRangeEndpoint.Start, TextUnit.Character, -CharactersAroundCaret);

                    var after = caret.Clone();
                    after.MoveEndpointByRange(TextPatternRangeEndpoint.Start, caret, TextPatternRangeEndpoint.Start);
                    after.MoveEndpointByRange(TextPatternRangeEndpoint.End, caret, TextPatternRangeEndpoint.Start);
                    after.MoveEndpointByUnit(TextPatternRangeEndpoint.End, TextUnit.Character, CharactersAroundCaret);

                    string textBefore = before.GetText(-1) ?? string.Empty;
                    string textAfter = after.GetText(-1) ?? string.Empty;

                    result.Text = textBefore + textAfter;
                    result.Caret = textBefore.Length;
                    result.FoundResult = true;
                    log.AppendLine($"Read through TextPattern: {textBefore.Length} characters before and {textAfter.Length} after the caret.");
                    return result;
                }

                log.AppendLine("TextPattern has no selection.");
            }
            else
            {
                log.AppendLine("No TextPattern.");
            }

            if (element.TryGetCurrentPattern(ValuePattern.Pattern, out object valueObject) && valueObject is ValuePattern valuePattern)
            {
                result.Text = valuePattern.Current.Value ?? string.Empty;
                result.Caret = null;
                result.FoundResult = true;
                log.AppendLine($"Read through ValuePattern: {result.Text.Length} characters, caret unknown.");
                return result;
            }

            log.AppendLine("No ValuePattern.");
        }
        catch (Exception ex)
        {
            result.FoundResult = false;
            log.AppendLine("UI Automation failed: " + ex);
        }
        finally
        {
            result.Log = log.ToString();
        }

        return result;
    }

    private static string? TryGetProcessName(int processId)
    {
        try
        {
            using var process = Process.GetProcessById(processId);
            return process.ProcessName;
        }
        catch
        {
            return null;
        }
    }
}
