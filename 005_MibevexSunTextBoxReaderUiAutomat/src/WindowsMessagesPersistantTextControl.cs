using System;
using Mibevex.Sun.TextBoxReader;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Automation;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

/// <summary>
/// Keeps hold of one target edit control and inserts text through EM_SETSEL and EM_REPLACESEL on
/// its HWND. This lets the control keep its own undo, with no focus change needed.
/// </summary>
public sealed class WindowsMessagesPersistantTextControl : IPersistentTextControl
{
    private readonly int[] _runtimeId;
    private readonly IntPtr _hwnd;

    private AutomationElement _element;
    
    private int _cachedStart;
    private int _cachedEnd;
    private bool _hasCache;
    
    // Win32 messages
    private const int WM_GETTEXTLENGTH = 0x000E; // https://learn.microsoft.com/en-us/windows/win32/winmsg/wm-gettextlength
    private const int WM_GETTEXT = 0x000D; // https://learn.microsoft.com/en-us/windows/win32/winmsg/wm-gettext
    private const int EM_GETSEL = 0x00B0; // https://learn.microsoft.com/en-us/windows/win32/controls/em-getsel
    private const int EM_SETSEL = 0x00B1; // https://learn.microsoft.com/en-us/windows/win32/controls/em-setsel
    private const int EM_REPLACESEL = 0x00C2; // https://learn.microsoft.com/en-us/windows/win32/controls/em-replacesel

    #region DLL Imports

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, StringBuilder lParam);
 
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, ref int wParam, ref int lParam);
    
    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    #endregion
    
    internal WindowsMessagesPersistantTextControl(AutomationElement element)
    {
        _element = element;
        _runtimeId = element.GetRuntimeId();
        _hwnd = new IntPtr(element.Current.NativeWindowHandle);
        
        // When the element has no native handle, the current foreground window is used instead.
        // This assumes the target is the foreground window at construction time.
        if (_hwnd == IntPtr.Zero)
            _hwnd = GetForegroundWindow();
        
        TryRefreshCacheFromWin32();
    }

    public TextBoxResult GetTextBox()
    {
        try
        {
            var el = ResolveElement();
            if (el == null) return new TextBoxResult { FoundResult = false, Log = "Element not available." };
            
            TryRefreshCacheFromWin32();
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

        if (_hwnd == IntPtr.Zero)
            throw new NotSupportedException("Target control has no HWND; cannot insert text without possibly changing focus.");

        // Edit controls expect CRLF line breaks. Normalizing first also makes the cached caret
        // advance by the length actually inserted.
        string normalized = NormalizeToCrLf(text);

        if (!TryGetSelectionFromWin32(out int startUtf16, out int endUtf16))
        {
            if (_hasCache)
            {
                startUtf16 = _cachedStart;
                endUtf16 = _cachedEnd;
            }
            else
            {
                // With no selection and no cache, the text is appended at the current end of the
                // text.
                startUtf16 = endUtf16 = GetTextLength(_hwnd);
            }
        }

        // The selection is set explicitly because the target's selection may differ from the
        // positions used for the insert. EM_REPLACESEL acts on whatever is selected.
        SetSelection(_hwnd, startUtf16, endUtf16);
        ReplaceSelectionSafe(_hwnd, normalized, canUndo: true);

        // The length counts each CRLF as 2. For example, "a\nb" becomes "a\r\nb", so the caret
        // moves by 4.
        _cachedStart = startUtf16 + normalized.Length;
        _cachedEnd = _cachedStart;
        _hasCache = true;
    }
    
    private bool TryGetSelectionFromWin32(out int start, out int end)
    {
        start = end = 0;
        try
        {
            if (_hwnd == IntPtr.Zero) return false;
            (start, end) = GetSelection(_hwnd);
            // A successful read always refreshes the cache. Failures leave the previous cache as
            // it was.
            _cachedStart = start; _cachedEnd = end; _hasCache = true;
            return true;
        }
        catch
        {
            return false;
        }
    }
    
    /// <summary> If possible, get the selection via Win32 messages and update the cache. </summary>
    private void TryRefreshCacheFromWin32()
    {
        _ = TryGetSelectionFromWin32(out _, out _);
    }
    
    /// <summary>
    /// Uses the same order as the ValuePattern control: the live cached element, then a runtime-id
    /// search, then the HWND.
    /// </summary>
    private AutomationElement ResolveElement()
    {
        if (_element != null)
        {
            try
            {
                var _ = _element.Current.ProcessId;
                return _element;
            }
            catch (ElementNotAvailableException) { _element = null; }
        }

        if (_runtimeId != null)
        {
            try
            {
                var found = AutomationElement.RootElement.FindFirst(
                    TreeScope.Subtree,
                    new PropertyCondition(AutomationElement.RuntimeIdProperty, _runtimeId));
                if (found != null) return _element = found;
            }
            catch { }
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

        return null;
    }
    
    /// <summary>
    /// Example: "a\r\nb\rc\nd" becomes "a\nb\nc\nd" and then "a\r\nb\r\nc\r\nd". Collapsing first
    /// keeps an existing CRLF from turning into CR CR LF.
    /// </summary>
    private static string NormalizeToCrLf(string text)
    {
        // Step 1: collapse all to \n
        text = text.Replace("\r\n", "\n").Replace("\r", "\n");
        // Step 2: promote all \n to \r\n
        return text.Replace("\n", "\r\n");
    }
    
    /// <summary> Get the length of the textbox in characters. </summary>
    /// <param name="hwnd">The textbox window handle.</param>
    /// <returns>Number of characters in the textbox.</returns>
    public static int GetTextLength(IntPtr hwnd)
    {
        return (int)SendMessage(hwnd, WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero);
    }
    
        /// <summary> Get the text in the textbox. </summary>
    /// <param name="hwnd">The textbox window handle.</param>
    /// <returns>The contents of the textbox.</returns>
    public static string GetText(IntPtr hwnd)
    {
        int textLen = GetTextLength(hwnd);
        // The extra character makes room for the terminating null that WM_GETTEXT writes.
        var sb = new StringBuilder(textLen + 1);
        SendMessage(hwnd, WM_GETTEXT, (IntPtr)sb.Capacity, sb);
        return sb.ToString();
    }

    /// <summary> Get the current selection, indexed from 0. </summary> 
    /// <param name="hwnd">The textbox window handle.</param>
    /// <returns>(start, end) indexes of the current selection.</returns>
    public static (int start, int end) GetSelection(IntPtr hwnd)
    {
        int start = 0, end = 0;
        // EM_GETSEL writes the start and end positions through the two pointers, which the ref
        // parameters supply.
        SendMessage(hwnd, EM_GETSEL, ref start, ref end);
        return (start, end);
    }

    /// <summary> Set the selection, indexed from 0. </summary>
    /// <param name="hwnd">The textbox window handle.</param>
    /// <param name="start">The index marking the start of the new selection.</param>
    /// <param name="end">The indexing making the end of the new selection (reached when the selection starts at index 2 and ends at index 3).</param>
    public static void SetSelection(IntPtr hwnd, int start, int end)
    {
        // Per the EM_SETSEL message, a start of 0 with an end of -1 selects all, and a start of -1
        // removes the selection.
        SendMessage(hwnd, EM_SETSEL, (IntPtr)start, (IntPtr)end);
    }

    /// <summary>
    /// Replaces the currently selected text with a given string, with either \n and \r\n as newline characters.
    /// Typesafe, Marshal-safe
    /// </summary>
    /// <param name="hwnd">The textbox window handle.</param>
    /// <param name="text">The text to replace the selection with.</param>
    public static void ReplaceSelectionSafe(IntPtr hwnd, string text, bool canUndo = true)
    {
        IntPtr ptr = IntPtr.Zero;
        try
        {
            // The text is copied to unmanaged memory with a null terminator for the message. The
            // finally block frees it even if SendMessage throws.
            ptr = Marshal.StringToHGlobalUni(text);
            // M$ recommends SendMessageW over SendMessageA
            SendMessage(hwnd, EM_REPLACESEL, 
                canUndo ? 
                    (IntPtr)1 
                    : IntPtr.Zero, ptr);
        }
        finally
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
