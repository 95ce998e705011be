using System.Diagnostics;
using System.Runtime.InteropServices;
using Accessibility;
using Mibevex.Sun.TextBoxReader.Core;

namespace Mibevex.Sun.TextBoxReader.IAccessible2
{
    /// <summary>
    /// Reads the focused text field through IAccessible2 (Firefox, Thunderbird, LibreOffice, Java
    /// with the bridge, older Chromium). Start registers the proxy DLLs that marshal the IAccessible2
    /// interfaces between processes; without them no other process can be read, so a reader that
    /// is not running reports nothing.
    /// </summary>
    public class IAccessible2TextReader : ITextBoxReader
    {
        private const uint OBJID_CLIENT = 0xFFFFFFFC;
        private const int CHILDID_SELF = 0;
        private const int MaxFocusDepth = 32;
        private static readonly Guid IID_IAccessible = new("618736E0-3C3D-11CF-810C-00AA00389B71");

        /// <summary>
        /// Every reader writes the same per-user registration, so it is removed only when the last
        /// running reader stops (the client's and the debug view's run side by side).
        /// </summary>
        private static readonly object runLock = new();
        private static int runningReaders;

        private readonly IAccessible2ProxyRegistration? registration;

        public bool IsRunning { get; private set; }

        public IAccessible2TextReader(string? proxy32, string? proxy64)
        {
            if (proxy32 != null && proxy64 != null)
            {
                registration = new IAccessible2ProxyRegistration(proxy32, proxy64);
            }
        }

        public void Start()
        {
            lock (runLock)
            {
                if (IsRunning)
                {
                    return;
                }
                registration?.Register();
                IsRunning = true;
                runningReaders++;
            }
        }

        public void Stop()
        {
            lock (runLock)
            {
                if (!IsRunning)
                {
                    return;
                }
                IsRunning = false;
                runningReaders--;
                if (runningReaders > 0)
                {
                    return;
                }
                try
                {
                    registration?.Unregister();
                }
                catch (Exception)
                {
                    // A registration that is already partly gone is what Stop wants anyway.
                }
            }
        }

        public TextBoxResult GetTextBox()
        {
            if (!IsRunning)
            {
                return new TextBoxResult { FoundResult = false, Log = "The IAccessible2 reader is not started" };
            }

            try
            {
                var (focusWindow, processId) = FocusedWindow.Get();
                var iid = IID_IAccessible;
                if (AccessibleObjectFromWindow(focusWindow, OBJID_CLIENT, ref iid, out var obj) != 0 || obj is not IAccessible accessible)
                {
                    return new TextBoxResult { FoundResult = false, Log = "No accessible object for the focused window" };
                }

                var focused = GetFocusedObject(accessible);
                var text = GetAccessibleText(focused);
                if (text == null)
                {
                    return new TextBoxResult { FoundResult = false, Log = "The focused object has no IAccessibleText" };
                }

                int characterCount = 0;
                text.get_nCharacters(out characterCount);
                string? content = "";
                if (characterCount > 0 && text.get_text(0, characterCount, out content) != 0)
                {
                    content = null;
                }
                if (content == null)
                {
                    return new TextBoxResult { FoundResult = false, Log = "IAccessibleText returned no text" };
                }

                int? caret = null;
                if (text.get_caretOffset(out var caretOffset) == 0 && caretOffset >= 0)
                {
                    caret = Math.Min(caretOffset, content.Length);
                }

                using var process = Process.GetProcessById(processId);
                return new TextBoxResult
                {
                    FoundResult = true,
                    Text = content,
                    Caret = caret,
                    ProcessId = processId,
                    ProcessName = process.ProcessName,
                    NativeWindowHandle = focusWindow,
                    Log = "Read through IAccessible2 IAccessibleText"
                };
            }
            catch (Exception ex)
            {
                return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
            }
        }

        /// <summary>
        /// Follows accFocus down to the object that has the focus itself.
        /// </summary>
        private static IAccessible GetFocusedObject(IAccessible accessible)
        {
            for (int depth = 0; depth < MaxFocusDepth; depth++)
            {
                object? focus;
                try
                {
                    focus = accessible.accFocus;
                }
                catch (Exception)
                {
                    return accessible;
                }
                if (focus is IAccessible child && !ReferenceEquals(child, accessible))
                {
                    accessible = child;
                    continue;
                }
                if (focus is int childId && childId != CHILDID_SELF && accessible.get_accChild(childId) is IAccessible childObject)
                {
                    accessible = childObject;
                    continue;
                }
                return accessible;
            }
            return accessible;
        }

        private static IAccessibleText? GetAccessibleText(IAccessible accessible)
        {
            if (accessible is not IServiceProvider serviceProvider)
            {
                return null;
            }
            var service = IID_IAccessible;
            var iid = IAccessible2_IIDs.IID_IAccessible2;
            if (serviceProvider.QueryService(ref service, ref iid, out var accessible2) != 0)
            {
                return null;
            }
            return accessible2 as IAccessibleText;
        }

        [DllImport("oleacc.dll")]
        private static extern int AccessibleObjectFromWindow(nint hwnd, uint dwObjectID, ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);

        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IServiceProvider
        {
            [PreserveSig]
            int QueryService(ref Guid guidService, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
        }

        /// <summary>
        /// IAccessibleText in vtable order, up to the last method used (get_nCharacters).
        /// </summary>
        [ComImport, Guid("24FD2FFB-3AAD-4a08-8335-A3AD89C0FB4B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IAccessibleText
        {
            [PreserveSig] int addSelection(int startOffset, int endOffset);
            [PreserveSig] int get_attributes(int offset, out int startOffset, out int endOffset, [MarshalAs(UnmanagedType.BStr)] out string textAttributes);
            [PreserveSig] int get_caretOffset(out int offset);
            [PreserveSig] int get_characterExtents(int offset, int coordType, out int x, out int y, out int width, out int height);
            [PreserveSig] int get_nSelections(out int nSelections);
            [PreserveSig] int get_offsetAtPoint(int x, int y, int coordType, out int offset);
            [PreserveSig] int get_selection(int selectionIndex, out int startOffset, out int endOffset);
            [PreserveSig] int get_text(int startOffset, int endOffset, [MarshalAs(UnmanagedType.BStr)] out string text);
            [PreserveSig] int get_textBeforeOffset(int offset, int boundaryType, out int startOffset, out int endOffset, [MarshalAs(UnmanagedType.BStr)] out string text);
            [PreserveSig] int get_textAfterOffset(int offset, int boundaryType, out int startOffset, out int endOffset, [MarshalAs(UnmanagedType.BStr)] out string text);
            [PreserveSig] int get_textAtOffset(int offset, int boundaryType, out int startOffset, out int endOffset, [MarshalAs(UnmanagedType.BStr)] out string text);
            [PreserveSig] int removeSelection(int selectionIndex);
            [PreserveSig] int setCaretOffset(int offset);
            [PreserveSig] int setSelection(int selectionIndex, int startOffset, int endOffset);
            [PreserveSig] int get_nCharacters(out int nCharacters);
        }
    }
}
