using Mibevex.Sun.TextBoxReader.Core;
using Microsoft.Office.Interop.Word;

namespace Mibevex.Sun.TextBoxReader.Word;

/// <summary>
/// Reads, writes and edits the document of the Word window given by its handle, through Word's
/// object model. Every method returns a failed result or false when the window is not Word, the
/// document cannot be changed, or Word refuses the call.
/// </summary>
public static class WordTextIntegration
{
    private static object Unit(WdUnits unit) => unit;

    public static TextBoxResult GetTextBox(nint hwnd)
    {
        try
        {
            return new WordPersistentTextControl(hwnd).GetTextBox();
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = ex.Message };
        }
    }

    public static bool TryInsertText(nint hwnd, string text)
    {
        try
        {
            new WordPersistentTextControl(hwnd).SendText(text);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool TryDeleteSentence(nint hwnd) => TryDelete(hwnd, WdUnits.wdSentence, 0);

    public static bool TryDeleteNextSentence(nint hwnd) => TryDelete(hwnd, WdUnits.wdSentence, 1);

    public static bool TryDeletePreviousSentence(nint hwnd) => TryDelete(hwnd, WdUnits.wdSentence, -1);

    public static bool TryDeleteParagraph(nint hwnd) => TryDelete(hwnd, WdUnits.wdParagraph, 0);

    public static bool TryDeleteNextParagraph(nint hwnd) => TryDelete(hwnd, WdUnits.wdParagraph, 1);

    public static bool TryDeletePreviousParagraph(nint hwnd) => TryDelete(hwnd, WdUnits.wdParagraph, -1);

    /// <summary>
    /// Places the caret before the paragraph mark, at the end of the paragraph's text.
    /// </summary>
    public static bool TryMoveToEndofParagraph(nint hwnd) => TryEdit(hwnd, false, selection =>
    {
        var paragraph = Unit(WdUnits.wdParagraph);
        var move = (object)WdMovementType.wdMove;
        selection.EndOf(ref paragraph, ref move);
        var paragraphRange = selection.Paragraphs.First.Range;
        if (selection.Start > paragraphRange.Start && selection.Start == paragraphRange.End)
        {
            var character = Unit(WdUnits.wdCharacter);
            var back = (object)(-1);
            selection.Move(ref character, ref back);
        }
    });

    public static bool TryMoveToEndOfSentence(nint hwnd) => TryEdit(hwnd, false, selection =>
    {
        var sentence = Unit(WdUnits.wdSentence);
        var move = (object)WdMovementType.wdMove;
        selection.EndOf(ref sentence, ref move);
    });

    public static bool TryMoveToStartOfNextParagraph(nint hwnd) => TryMove(hwnd, WdUnits.wdParagraph, 1);

    public static bool TryMoveToStartOfNextSentence(nint hwnd) => TryMove(hwnd, WdUnits.wdSentence, 1);

    public static bool TryMoveToStartOfParagraph(nint hwnd) => TryMove(hwnd, WdUnits.wdParagraph, 0);

    public static bool TryMoveToStartOfPreviousParagraph(nint hwnd) => TryMove(hwnd, WdUnits.wdParagraph, -1);

    public static bool TryMoveToStartOfPreviousSentence(nint hwnd) => TryMove(hwnd, WdUnits.wdSentence, -1);

    public static bool TryMoveToStartOfSentence(nint hwnd) => TryMove(hwnd, WdUnits.wdSentence, 0);

    public static bool TrySelectParagraph(nint hwnd) => TryEdit(hwnd, false, selection =>
    {
        var paragraph = Unit(WdUnits.wdParagraph);
        selection.Expand(ref paragraph);
    });

    public static bool TrySelectSentence(nint hwnd) => TryEdit(hwnd, false, selection =>
    {
        var sentence = Unit(WdUnits.wdSentence);
        selection.Expand(ref sentence);
    });

    public static bool TryToggleBold(nint hwnd) => TryEdit(hwnd, true, selection =>
    {
        selection.Font.Bold = (int)WdConstants.wdToggle;
    });

    public static bool TryToggleItalic(nint hwnd) => TryEdit(hwnd, true, selection =>
    {
        selection.Font.Italic = (int)WdConstants.wdToggle;
    });

    /// <summary>
    /// Moves the caret to the start of the current unit (0), the next one (1) or the previous one
    /// (-1).
    /// </summary>
    private static bool TryMove(nint hwnd, WdUnits unit, int direction) => TryEdit(hwnd, false, selection =>
    {
        MoveToStart(selection, unit, direction);
    });

    /// <summary>
    /// Deletes the current unit (0), the next one (1) or the previous one (-1).
    /// </summary>
    private static bool TryDelete(nint hwnd, WdUnits unit, int direction) => TryEdit(hwnd, true, selection =>
    {
        MoveToStart(selection, unit, direction);
        var expandUnit = Unit(unit);
        selection.Expand(ref expandUnit);
        var character = Unit(WdUnits.wdCharacter);
        var one = (object)1;
        selection.Delete(ref character, ref one);
    });

    private static void MoveToStart(Selection selection, WdUnits unit, int direction)
    {
        var moveUnit = Unit(unit);
        var move = (object)WdMovementType.wdMove;
        var collapseStart = (object)WdCollapseDirection.wdCollapseStart;
        selection.Collapse(ref collapseStart);
        selection.StartOf(ref moveUnit, ref move);
        if (direction != 0)
        {
            var count = (object)direction;
            selection.Move(ref moveUnit, ref count);
        }
    }

    private static bool TryEdit(nint hwnd, bool changesDocument, Action<Selection> edit)
    {
        try
        {
            var word = WordInteropUtil.GetWordApplication(hwnd);
            var document = word?.ActiveDocument;
            var selection = word?.Selection;
            if (document == null || selection == null)
            {
                return false;
            }
            if (changesDocument && (document.ReadOnly || document.ProtectionType != WdProtectionType.wdNoProtection))
            {
                return false;
            }
            edit(selection);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
