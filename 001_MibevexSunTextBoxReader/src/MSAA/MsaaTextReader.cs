using System.Diagnostics;
using System.Runtime.InteropServices;
using Accessibility;
using Mibevex.Sun.TextBoxReader.Core;

namespace Mibevex.Sun.TextBoxReader.MSAA;

/// <summary>
/// Reads the focused object through Microsoft Active Accessibility: the value or the name of the
/// object that has the focus in the foreground window's focused control. MSAA reports no caret, so
/// a result carries text only.
/// </summary>
public class MsaaTextReader : ITextBoxReader
{
    public enum MsaaField
    {
        Value,
        Name
    }

    private const uint OBJID_CLIENT = 0xFFFFFFFC;
    private const int CHILDID_SELF = 0;
    private static readonly Guid IID_IAccessible = new("618736E0-3C3D-11CF-810C-00AA00389B71");

    [DllImport("oleacc.dll")]
    private static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint dwObjectID, ref Guid riid,
        [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);

    public MsaaField Field { get; set; } = MsaaField.Value;

    public TextBoxResult GetTextBox()
    {
        try
        {
            var (focusWindow, processId) = FocusedWindow.Get();

            var iid = IID_IAccessible;
            if (AccessibleObjectFromWindow(focusWindow, OBJID_CLIENT, ref iid, out var obj) != 0 || obj is not IAccessible accessible)
            {
                return new TextBoxResult { FoundResult = false, Log = "No MSAA object for the focused window" };
            }

            var (focused, childId) = GetFocused(accessible);
            var text = Field == MsaaField.Value ? focused.get_accValue(childId) : focused.get_accName(childId);
            if (text == null)
            {
                return new TextBoxResult { FoundResult = false, Log = $"The focused MSAA object has no {Field}" };
            }

            using var process = Process.GetProcessById(processId);
            return new TextBoxResult
            {
                FoundResult = true,
                Text = text,
                Caret = null,
                ProcessId = processId,
                ProcessName = process.ProcessName,
                NativeWindowHandle = focusWindow,
                Log = $"Read the MSAA {Field} of the focused object"
            };
        }
        catch (Exception ex)
        {
            return new TextBoxResult { FoundResult = false, Log = ex.ToString() };
        }
    }

    /// <summary>
    /// accFocus gives either a child id of the same object or the focused child object itself.
    /// </summary>
    private static (IAccessible accessible, object childId) GetFocused(IAccessible accessible)
    {
        var focus = accessible.accFocus;
        return focus switch
        {
            IAccessible child => (child, CHILDID_SELF),
            int childId => (accessible, childId),
            _ => (accessible, CHILDID_SELF)
        };
    }
}
