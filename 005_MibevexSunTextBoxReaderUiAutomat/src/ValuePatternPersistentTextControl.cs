/*
 * Keeps hold of one UI Automation text control across calls so its text can be read and new text
 * inserted at the last known selection. ResolveElement recovers the element once the stored
 * reference goes stale, first by runtime id and then by native window handle. A selection cache is
 * refreshed when the object is constructed, on each GetTextBox and during SendText. When no
 * TextPattern selection can be read, that cache gives the insertion point. SendText rebuilds the
 * whole value, writes it with ValuePattern.SetValue and moves the cache to just after the inserted
 * text.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using Mibevex.Sun.TextBoxReader;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

public sealed class ValuePatternPersistentTextControl : IPersistentTextControl
{
    /// <summary>
    /// Captured once at construction so ResolveElement can find the control again after _element
    /// stops being available.
    /// </summary>
    private readonly int[] _runtimeId;
    private readonly IntPtr _hwnd;

    private AutomationElement _element;
    
    /// <summary>
    /// Character offsets from the document start, meaningful only while _hasCache is true.
    /// </summary>
    private int _cachedStart;
    private int _cachedEnd;
    private bool _hasCache;

    public ValuePatternPersistentTextControl(AutomationElement element)
    {
        _element = element;
        _runtimeId = element.GetRuntimeId();
        _hwnd = new IntPtr(element.Current.NativeWindowHandle);
        
        // Initialize cache so even if GetSelection can't see selection later, we still have something.
        TryRefreshCacheFromUia();
    }

    public TextBoxResult GetTextBox()
    {
        try
        {
            var el = ResolveElement();
            // Null means every lookup route in ResolveElement failed, so a failed result is
            // returned instead of throwing.
            if (el == null) return new TextBoxResult { FoundResult = false, Log = "Element not available." };
            
            TryRefreshCacheFromUia();
            return UIAutomationTextReader.ReadFromElement(el);
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
        }
    }

    public void SendText(string text)
    {
        if (text is null) return;

        var el = ResolveElement();
        if (el == null) throw new NotSupportedException("Element not available.");
        
        // Prefer fresh selection from UIA TextPattern if available
        if (!TryGetSelectionFromUia(el, out int selStart, out int selEnd))
        {
            // The insertion point comes first from a fresh UIA selection, then from the cache, and
            // otherwise from the end of the current text. For example, with text "abc" and no
            // cache, start and end are both 3, so the text is appended.
            if (_hasCache)
            {
                selStart = _cachedStart;
                selEnd = _cachedEnd;
            }
            else
            {
                var exist = TryGetDocumentText(el) ?? string.Empty;
                selStart = exist.Length;
                selEnd = exist.Length;
            }
        }

        // ValuePattern is required because the insertion is written back as a complete new value
        // through SetValue.
        if (!(el.TryGetCurrentPattern(ValuePattern.Pattern, out object patternObj) 
              && patternObj is ValuePattern vp))
        {
            throw new NotSupportedException(
                "Target control does not support ValuePattern; cannot insert text without possibly changing focus.");
        }

        if (vp.Current.IsReadOnly)
        {
            throw new NotSupportedException(
                "Target control is read-only (ValuePattern.IsReadOnly = true).");
        }
        
        // The text is read again here, and the offsets are clamped to this read rather than to
        // whatever produced the selection.
        var full = TryGetDocumentText(el) ?? string.Empty;

        // Clamp and normalize
        selStart = Math.Max(0, Math.Min(selStart, full.Length));
        // Clamping keeps both offsets within 0..full.Length: a stale offset of 10 against 4
        // characters becomes 4. The swap then keeps both Substring calls valid.
        selEnd = Math.Max(0, Math.Min(selEnd, full.Length));
        if (selEnd < selStart) (selStart, selEnd) = (selEnd, selStart);

        // With full "hello", selection 1..3 and text "X", this gives "h" + "X" + "lo" = "hXlo".
        var newText = full.Substring(0, selStart) + text + full.Substring(selEnd);

        vp.SetValue(newText);

        // The caret is placed after the inserted text, 1 + 1 = 2 in the example, so repeated calls
        // insert in sequence.
        _cachedStart = selStart + text.Length;
        _cachedEnd = _cachedStart;
        _hasCache = true;
    }

    /// <summary>
    /// If possible, get the selection via UIA TextPattern and update the cache.
    /// </summary>
    private void TryRefreshCacheFromUia()
    {
        var el = ResolveElement();
        if (el == null) return;
        // Only the side effect of updating the cache matters here, so the offsets are discarded.
        TryGetSelectionFromUia(el, out _, out _);
    }

    private static string TryGetDocumentText(AutomationElement el)
    {
        if (TryGetTextPattern(el, out var textPattern))
        {
            try
            {
                // TextPattern is tried before ValuePattern, and -1 asks for the text with no
                // length limit.
                return textPattern.DocumentRange.GetText(-1);
            }
            catch
            {
                return null;
            }
        }

        if (el.TryGetCurrentPattern(ValuePattern.Pattern, out object value)
            && value is ValuePattern vp)
        {
            try
            {
                return vp.Current.Value;
            }
            catch
            {
                return null;
            }
        }

        return null;
    }

    private bool TryGetSelectionFromUia(AutomationElement el, out int start, out int end)
    {
        start = end = 0;
        if (!TryGetTextPattern(el, out var textPattern)) return false;

        try
        {
            var ranges = textPattern.GetSelection();
            // Only the first selected range is used, and an empty selection array counts as no
            // selection.
            if (ranges is null || ranges.Length == 0 || ranges[0] is null)
            {
                return false;
            }

            var sel = ranges[0];

            // Both offsets are lengths of document text, so they count characters exactly as
            // GetText returns them.
            start = GetOffsetFromDocumentStart(textPattern, sel, TextPatternRangeEndpoint.Start);
            end = GetOffsetFromDocumentStart(textPattern, sel, TextPatternRangeEndpoint.End);

            _cachedStart = start;
            _cachedEnd = end;
            _hasCache = true;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static bool TryGetTextPattern(AutomationElement el, out TextPattern textPattern)
    {
        textPattern = null;
        if (el.TryGetCurrentPattern(TextPattern.Pattern, out object obj)
            && obj is TextPattern tp)
        {
            textPattern = tp;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compute a character offset from the start of the document to the requested endpoint,
    /// using only TextPattern APIs (no pattern casts that can hit NotSupportedException).
    /// </summary>
    private static int GetOffsetFromDocumentStart(
        TextPattern textPattern,
        TextPatternRange range,
        TextPatternRangeEndpoint endpoint)
    {
        // Create a "doc range" from doc start, then move its end to the requested endpoint
        var docRange = textPattern.DocumentRange.Clone();
        // With the document "hello world" and "world" selected, moving the clone's end to the
        // selection start leaves "hello ", which gives 6. Moving it to the selection end gives 11.
        if (endpoint == TextPatternRangeEndpoint.Start)
            docRange.MoveEndpointByRange(
                TextPatternRangeEndpoint.End, range, TextPatternRangeEndpoint.Start);
        else
            docRange.MoveEndpointByRange(
                TextPatternRangeEndpoint.End, range, TextPatternRangeEndpoint.End);

        var text = docRange.GetText(-1) ?? string.Empty;
        return text.Length; // distance from doc start to that endpoint
    }

    private AutomationElement ResolveElement()
    {
        if (_element != null)
        {
            try
            {
                // Touch a current property to verify liveness.
                var _ = _element.Current.ProcessId;
                return _element;
            }
            catch (ElementNotAvailableException)
            {
                // Clearing the field sends lookup to the fallbacks. Exceptions of other types from
                // the liveness check reach the caller.
                _element = null;
            }
        }

        if (_runtimeId != null)
        {
            try
            {
                // The whole desktop tree is searched for the saved runtime id. Any error falls
                // through to the window-handle route.
                var found = AutomationElement.RootElement.FindFirst(
                    TreeScope.Subtree,
                    new PropertyCondition(AutomationElement.RuntimeIdProperty, _runtimeId));

                if (found != null) return _element = found;
            }
            catch
            {
            }
        }

        if (_hwnd != IntPtr.Zero)
        {
            try
            {
                return _element = AutomationElement.FromHandle(_hwnd);
            }
            catch
            {
            }
        }

        // GetTextBox turns null into a failed result, and SendText throws NotSupportedException.
        return null;
    }
}
