using Microsoft.Extensions.Logging;
using Mibevex.Sun.TextBoxReader.Core;
using Microsoft.Office.Interop.Word;
using System;
using Mibevex.Sun.TextBoxReader.Core;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.Sun.TextBoxReader.Word;

/// <summary>
/// Persistent Word control handler. Caches the Application, Document and Selection COM refs
/// acquired at construction and reuses them for every GetTextBox/SendText call.
/// </summary>
public sealed class WordPersistentTextControl : IPersistentTextControl
{
    private readonly nint _foregroundWindow;
    private readonly Application _word; // Link to the main word app object
    private Document _document;
    private Selection _selection;

    /// <summary>
    /// Initializes a new instance tied to a specific foreground window
    /// </summary>
    public WordPersistentTextControl(nint foregroundWindow)
    {
        _foregroundWindow = foregroundWindow;
        _word = WordInteropUtil.GetWordApplication(foregroundWindow) ?? throw new NotSupportedException("The foreground window did not contain a Word Document");
        _document = _word.ActiveDocument ?? throw new NotSupportedException("No active document in Word.");
        _selection = _word.Selection ?? throw new NotSupportedException("No selection available in Word.");
    }

    /// <summary>
    /// Gets the current text in the control. Reuses cached Document/Selection refs and returns
    /// an unsuccessful result if reading through them fails.
    /// </summary>
    public TextBoxResult GetTextBox()
    {
        try
        {
            return ReadTextFromWordUsingCachedRefs(_foregroundWindow, _document, _selection);
        }
        catch (Exception ex)
        {
            // The refs are probably dead. Return empty so the caller can keep polling/re-acquire.
            return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
        }
    }

    /// <summary>
    /// Sends text to the Word document
    /// </summary>
    public void SendText(string text)
    {
        if (text == null)
            return;

        // Checked before anything is typed, so a read-only or protected document is never changed.
        if (_document.ReadOnly || _document.ProtectionType != WdProtectionType.wdNoProtection)
        {
            throw new NotSupportedException("Active document is read-only or protected.");
        }

        // A text that is only a single space is typed as is; any other text ending in a space has
        // that space held back so it is typed only if the character after the caret is not already
        // a space.
        bool hasTrailingSpace = text.EndsWith(" ") && text != " ";
        if (hasTrailingSpace) {
            text = text.Substring(0, text.Length - 1);
        }

        // Insert text at selection
        _selection.TypeText(text);

        // Re-reads the text after typing so the caret position reflects the inserted text; if the
        // read fails, has no caret or is empty, the held-back space is dropped.
        if (hasTrailingSpace) {
            var result = GetTextBox();
            if (!result.FoundResult || result.Caret == null || string.IsNullOrEmpty(result.Text))   
                return;
            int caret = result.Caret.Value;
            // A caret at the very end of the text (caret == Text.Length) adds a space, because
            // there is no following character that could already be a space.
            if (caret >= 0 && caret <= result.Text.Length) {
                if (caret == result.Text.Length || result.Text[caret] != ' ') {
                    _selection.TypeText(" ");
                }
            }
        }
    }

    private static TextBoxResult ReadTextFromWordUsingCachedRefs(nint foregroundWindow, Document document, Selection selection)
    {
        try
        {
            // Inside a table only the first selected cell's text is returned, and the caret is
            // made relative to that cell's start.
            if (selection.Tables?.Count > 0)
            {
                var range = selection.Cells[1].Range;
                string tableText = range.Text;

                tableText = WordInteropUtil.FixWordText(tableText);

                int tableCaretPos = 0;
                try
                {
                    tableCaretPos = Math.Max(0, selection.Range.Start - range.Start);
                    // Clamps the caret into 0..cell text length; if the position cannot be read,
                    // the caret stays at 0.
                    tableCaretPos = Math.Min(tableCaretPos, tableText?.Length ?? 0);
                }
                catch { }

                return new TextBoxResult
                {
                    Text = tableText,
                    NativeWindowHandle = foregroundWindow,
                    FoundResult = true,
                    Caret = tableCaretPos
                };
            }
        }
        catch
        {
            // ignore and treat as normal text
        }

        int caret = Math.Max(selection.Start, 0);

        // Last paragraph end
        int lastSelectText;
        try { lastSelectText = document.Paragraphs.Last.Range.End; }
        catch { lastSelectText = caret; }

        // Reads a window of up to 50 characters each side of the caret, e.g. caret 120 gives
        // 70..170, capped at the end of the last paragraph.
        int startPos = Math.Max(caret - 50, 0);
        int endPos = Math.Min(caret + 50, lastSelectText);

        string? text = null;
        try
        {
            // byref overloads; literal casting needed
            object s = startPos, e = endPos;
            text = ((_Document)document).Range(ref s, ref e).Text;
        }
        catch
        {
            text = null;
        }

        text = WordInteropUtil.FixWordText(text);

        // The caret is reported relative to the window start and clamped to the returned text
        // length.
        int safeCaret = Math.Max(0, selection.Range.Start - startPos);
        if (text != null) safeCaret = Math.Min(safeCaret, text.Length);

        return new TextBoxResult
        {
            Text = text,
            NativeWindowHandle = foregroundWindow,
            FoundResult = true,
            Caret = safeCaret
        };
    }
}
