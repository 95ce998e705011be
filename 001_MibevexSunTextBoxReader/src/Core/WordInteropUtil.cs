using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Word;

namespace Mibevex.Sun.TextBoxReader.Core
{
    /// <summary>
    /// Reaches a running Word through the window that has focus, and cleans the text Word returns.
    /// </summary>
    public static class WordInteropUtil
    {
        private const uint OBJID_NATIVEOM = 0xFFFFFFF0;
        private const string WordDocumentPaneClass = "_WwG";
        private static readonly Guid IID_IDispatch = new("00020400-0000-0000-C000-000000000046");

        private delegate bool EnumWindowsProc(nint hwnd, nint lParam);

        [DllImport("oleacc.dll")]
        private static extern int AccessibleObjectFromWindow(nint hwnd, uint dwObjectID, ref Guid riid,
            [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(nint hWndParent, EnumWindowsProc lpEnumFunc, nint lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(nint hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// Returns Word's Application when the window holds a Word document pane, otherwise null.
        /// The pane hands out Word's own Window object, which leads to the Application.
        /// </summary>
        public static Application? GetWordApplication(nint foregroundWindow)
        {
            if (foregroundWindow == 0)
            {
                return null;
            }

            nint documentPane = FindDocumentPane(foregroundWindow);
            if (documentPane == 0)
            {
                return null;
            }

            Guid iid = IID_IDispatch;
            if (AccessibleObjectFromWindow(documentPane, OBJID_NATIVEOM, ref iid, out object nativeObject) != 0)
            {
                return null;
            }

            return (nativeObject as Window)?.Application;
        }

        /// <summary>
        /// Word marks paragraph ends with \r, manual line breaks with \v and the end of a table
        /// cell with \r\a. The cell mark is dropped and the breaks become \n, one character for one,
        /// so a caret counted in Word positions still fits the text.
        /// </summary>
        public static string? FixWordText(string? text)
        {
            if (text == null)
            {
                return null;
            }

            if (text.EndsWith("\r\a"))
            {
                text = text.Substring(0, text.Length - 2);
            }

            return text.Replace("\a", "").Replace('\r', '\n').Replace('\v', '\n');
        }

        private static nint FindDocumentPane(nint window)
        {
            if (IsClass(window, WordDocumentPaneClass))
            {
                return window;
            }

            nint found = 0;
            EnumChildWindows(window, (child, _) =>
            {
                if (IsClass(child, WordDocumentPaneClass))
                {
                    found = child;
                    return false;
                }
                return true;
            }, 0);
            return found;
        }

        private static bool IsClass(nint window, string className)
        {
            var buffer = new StringBuilder(256);
            return GetClassName(window, buffer, buffer.Capacity) > 0 && buffer.ToString() == className;
        }
    }
}
