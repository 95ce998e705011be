/*
 * Loads the Java Access Bridge DLL at run time and exposes its exported C functions as locked,
 * disposal-checked wrapper methods. The constructor binds eight required exports and fails if any
 * is absent. It also binds seven optional ones, whose wrappers return null when the export is
 * missing, and then calls Windows_run once. Every native call runs under the single _sync lock, so
 * calls from different threads are serialized and Dispose cannot free the library during a call.
 * Objects the bridge hands out, such as the focused context, are returned by callers through
 * SafeReleaseObject.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

internal sealed class JavaAccessBridgeApi : IDisposable
{
    internal const int MaxStringSize = 1024;
    internal const int ShortStringSize = 256;

    /// <summary>
    /// 512 is ShortStringSize UTF-16 characters at 2 bytes each; both buffer sizes below are a
    /// 4-byte int count followed by that many fixed-size entries.
    /// </summary>
    private const int ActionInfoSize = 512;                    // sizeof(AccessibleActionInfo)
    private const int MaxActions = 256;                        // JABActionsMaxListed
    private const int MaxActionsToDo = 32;                     // JABActionsMaxToDo
    private const int ActionsBufferSize = 4 + MaxActions * ActionInfoSize;   // 131076
    private const int ActionsToDoBufferSize = 4 + MaxActionsToDo * ActionInfoSize; // 16388

    /// <summary>
    /// Module handle from LoadLibrary. The constructor's failure path and Dispose both zero it
    /// after freeing, so FreeLibrary never runs twice on it.
    /// </summary>
    private IntPtr _library;
    private readonly object _sync = new();

    private readonly WindowsRunDelegate _windowsRun;
    private readonly IsJavaWindowDelegate _isJavaWindow;
    private readonly GetAccessibleContextWithFocusDelegate _getAccessibleContextWithFocus;
    private readonly GetAccessibleContextInfoDelegate _getAccessibleContextInfo;
    private readonly GetAccessibleChildFromContextDelegate _getAccessibleChildFromContext;
    private readonly GetAccessibleTextInfoDelegate _getAccessibleTextInfo;
    private readonly GetAccessibleTextRangeDelegate _getAccessibleTextRange;
    private readonly ReleaseJavaObjectDelegate _releaseJavaObject;

    /// <summary>
    /// Null when the loaded DLL lacks the export; the matching wrappers then return null instead of
    /// a bool.
    /// </summary>
    private readonly SetTextContentsDelegate? _setTextContents;
    private readonly SetCaretPositionDelegate? _setCaretPosition;
    private readonly IsSameObjectDelegate? _isSameObject;
    private readonly RequestFocusDelegate? _requestFocus;
    private readonly SelectTextRangeDelegate? _selectTextRange;
    private readonly GetAccessibleActionsDelegate? _getAccessibleActions;
    private readonly DoAccessibleActionsDelegate? _doAccessibleActions;

    /// <summary>
    /// Set only under _sync; SafeReleaseObject also reads it outside the lock as a quick exit
    /// before checking it again inside.
    /// </summary>
    private bool _disposed;

    public JavaAccessBridgeApi(string dllName)
    {
        _library = LoadLibrary(dllName);

        if (_library == IntPtr.Zero)
        {
            throw new Win32Exception(
                Marshal.GetLastWin32Error(),
                $"Could not load Java Access Bridge DLL '{dllName}'. Make sure Java Access Bridge is installed/enabled and that the process bitness matches the JAB DLL.");
        }

        try
        {
            _windowsRun = LoadFunction<WindowsRunDelegate>("Windows_run");
            _isJavaWindow = LoadFunction<IsJavaWindowDelegate>("isJavaWindow");
            _getAccessibleContextWithFocus = LoadFunction<GetAccessibleContextWithFocusDelegate>("getAccessibleContextWithFocus");
            _getAccessibleContextInfo = LoadFunction<GetAccessibleContextInfoDelegate>("getAccessibleContextInfo");
            _getAccessibleChildFromContext = LoadFunction<GetAccessibleChildFromContextDelegate>("getAccessibleChildFromContext");
            _getAccessibleTextInfo = LoadFunction<GetAccessibleTextInfoDelegate>("getAccessibleTextInfo");
            _getAccessibleTextRange = LoadFunction<GetAccessibleTextRangeDelegate>("getAccessibleTextRange");
            _releaseJavaObject = LoadFunction<ReleaseJavaObjectDelegate>("releaseJavaObject");

            _setTextContents = TryLoadFunction<SetTextContentsDelegate>("setTextContents");
            _setCaretPosition = TryLoadFunction<SetCaretPositionDelegate>("setCaretPosition");
            _isSameObject = TryLoadFunction<IsSameObjectDelegate>("isSameObject");
            _requestFocus = TryLoadFunction<RequestFocusDelegate>("requestFocus");
            _selectTextRange = TryLoadFunction<SelectTextRangeDelegate>("selectTextRange");
            _getAccessibleActions = TryLoadFunction<GetAccessibleActionsDelegate>("getAccessibleActions");
            _doAccessibleActions = TryLoadFunction<DoAccessibleActionsDelegate>("doAccessibleActions");

            // Windows_run initializes the bridge and is called only after every binding succeeded,
            // so a missing export never leaves an initialized bridge behind.
            lock (_sync)
            {
                _windowsRun();
            }
        }
        catch
        {
            // Freeing and zeroing the handle here matters because the finalizer still runs for the
            // half-built object, and its Dispose then finds nothing to free.
            FreeLibrary(_library);
            _library = IntPtr.Zero;
            throw;
        }
    }

    public bool IsJavaWindow(IntPtr hwnd)
    {
        lock (_sync)
        {
            ThrowIfDisposed();
            return _isJavaWindow(hwnd) != 0;
        }
    }

    public bool TryGetFocusedContext(IntPtr hwnd, out int vmId, out long accessibleContext)
    {
        lock (_sync)
        {
            ThrowIfDisposed();
            var ok = _getAccessibleContextWithFocus(hwnd, out vmId, out accessibleContext) != 0;

            // A nonzero return that comes with a zero context still counts as failure, so callers
            // never get a null object reported as success.
            return ok && accessibleContext != 0;
        }
    }

    public bool TryGetContextInfo(int vmId,long accessibleContext,out AccessibleContextInfo info)
    {
        lock (_sync)
        {
            ThrowIfDisposed();
            return _getAccessibleContextInfo(vmId, accessibleContext, out info) != 0;
        }
    }

    public long GetChildContext(int vmId, long accessibleContext,int index)
    {
        lock (_sync)
        {
            ThrowIfDisposed();
            return _getAccessibleChildFromContext(
                vmId,
                accessibleContext,
                index);
        }
    }

    public bool TryGetTextInfo(int vmId,long accessibleText,out AccessibleTextInfo textInfo)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            // x and y are passed as 0, so no screen point goes with this query.
            return _getAccessibleTextInfo(
                    vmId,
                    accessibleText,
                    out textInfo,
                    0,
                    0) != 0;
        }
    }

    /// <summary>
    /// length is handed to the native side as the buffer size, so it must not exceed buffer.Length;
    /// being a short, it limits a single read to 32767 characters.
    /// </summary>
    public bool TryGetTextRange(int vmId,long accessibleText,int start,int end,char[] buffer,
        short length)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            return _getAccessibleTextRange(
                    vmId,
                    accessibleText,
                    start,
                    end,
                    buffer,
                    length) != 0;
        }
    }

    /// <summary>
    /// Like the other optional wrappers, this returns null when the export is missing and otherwise
    /// whether the bridge returned nonzero.
    /// </summary>
    public bool? SetTextContents(int vmId, long accessibleContext, string text)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            if (_setTextContents is null)
                return null;

            return _setTextContents(vmId, accessibleContext, text) != 0;
        }
    }

    public bool? SetCaretPosition(int vmId, long accessibleContext, int position)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            if (_setCaretPosition is null)
                return null;

            return _setCaretPosition(vmId, accessibleContext, position) != 0;
        }
    }

    public bool? IsSameObject(int vmId, long first, long second)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            if (_isSameObject is null)
                return null;

            return _isSameObject(vmId, first, second) != 0;
        }
    }

    public bool? RequestFocus(int vmId, long accessibleContext)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            if (_requestFocus is null)
                return null;

            return _requestFocus(vmId, accessibleContext) != 0;
        }
    }

    public bool? SelectTextRange(int vmId, long accessibleContext,int start,int end)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            if (_selectTextRange is null)
                return null;

            return _selectTextRange(vmId, accessibleContext, start, end) != 0;
        }
    }

    /// <summary>
    /// Returns null when the export is missing and an empty list when the native call fails, so
    /// "not supported" can be told apart from a failed or empty query.
    /// </summary>
    public IReadOnlyList<string>? GetAccessibleActions(int vmId, long accessibleContext)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            var actions = _getAccessibleActions;
            if (actions is null)
            {
                return null;
            }

            var buffer = Marshal.AllocHGlobal(ActionsBufferSize);
            try
            {
                // Zeroing first means a call that writes nothing leaves the count at 0 and unused
                // name slots read as empty.
                ZeroMemory(buffer, ActionsBufferSize);

                var result = new List<string>();
                if (actions(vmId, accessibleContext, buffer) == 0)
                {
                    return result;
                }

                // The count comes from native memory and is clamped to 0..256, so a bad value can
                // never make the loop read past the end of the buffer.
                var count = Math.Clamp(Marshal.ReadInt32(buffer), 0, MaxActions);
                for (var i = 0; i < count; i++)
                {
                    // Entry i starts after the 4-byte count at 4 + i × 512, so for i = 2 that is
                    // byte 1028. The fixed 256-character read is then cut at the first NUL.
                    var name = Marshal.PtrToStringUni(buffer + 4 + i * ActionInfoSize, ShortStringSize);
                    var nul = name?.IndexOf('\0') ?? -1;
                    if (name is not null)
                    {
                        result.Add(nul >= 0 ? name[..nul] : name);
                    }
                }

                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    /// <summary>
    /// Builds a one-entry to-do list: count 1 at offset 0, then the name as UTF-16 from offset 4.
    /// Names of 256 characters or more are cut to 255, so the field's last slot stays zero from
    /// ZeroMemory and ends the string; a 300-character name sends only its first 255. The bridge's
    /// failure output is discarded.
    /// </summary>
    public bool? DoAccessibleAction(int vmId, long accessibleContext, string name)
    {
        lock (_sync)
        {
            ThrowIfDisposed();

            var doAction = _doAccessibleActions;
            if (doAction is null)
            {
                return null;
            }

            var buffer = Marshal.AllocHGlobal(ActionsToDoBufferSize);
            try
            {
                ZeroMemory(buffer, ActionsToDoBufferSize);

                Marshal.WriteInt32(buffer, 1);
                var trimmed = name.Length >= ShortStringSize ? name[..(ShortStringSize - 1)] : name;
                for (var i = 0; i < trimmed.Length; i++)
                {
                    Marshal.WriteInt16(buffer, 4 + i * 2, trimmed[i]);
                }

                return doAction(vmId, accessibleContext, buffer, out _) != 0;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    /// <summary>
    /// Clears the buffer eight bytes at a time, then byte by byte for the rest; 131076 bytes take
    /// 16384 eight-byte writes plus 4 single-byte writes.
    /// </summary>
    private static void ZeroMemory(IntPtr buffer, int size)
    {
        var i = 0;
        for (; i + 8 <= size; i += 8)
        {
            Marshal.WriteInt64(buffer, i, 0);
        }

        for (; i < size; i++)
        {
            Marshal.WriteByte(buffer, i, 0);
        }
    }

    /// <summary>
    /// Does nothing for a zero vmId or object, so callers can pass their initial zeros when nothing
    /// was acquired. _disposed is checked again inside the lock because Dispose may run between the
    /// two checks and free the library.
    /// </summary>
    public void SafeReleaseObject(int vmId, long javaObject)
    {
        if (_disposed || vmId == 0 || javaObject == 0)
            return;

        try
        {
            lock (_sync)
            {
                if (_disposed)
                    return;

                _releaseJavaObject(vmId, javaObject);
            }
        }
        catch
        {
            // Release failures should not hide the original read/write operation result.
        }
    }

    /// <summary>
    /// Sets the flag and frees the library under _sync, so a call already in progress finishes
    /// first. Later wrapper calls throw ObjectDisposedException, while SafeReleaseObject just
    /// returns. A second Dispose does nothing.
    /// </summary>
    public void Dispose()
    {
        lock (_sync)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (_library != IntPtr.Zero)
            {
                FreeLibrary(_library);
                _library = IntPtr.Zero;
            }
        }

        GC.SuppressFinalize(this);
    }

    ~JavaAccessBridgeApi()
    {
        Dispose();
    }

    /// <summary>
    /// A missing required export throws EntryPointNotFoundException, and the constructor's catch
    /// then frees the library.
    /// </summary>
    private T LoadFunction<T>(string name) where T : Delegate
    {
        var address = GetProcAddress(_library, name);

        if (address == IntPtr.Zero)
        {
            throw new EntryPointNotFoundException(
                $"Java Access Bridge function '{name}' was not found.");
        }

        return Marshal.GetDelegateForFunctionPointer<T>(address);
    }

    private T? TryLoadFunction<T>(string name) where T : Delegate
    {
        var address = GetProcAddress(_library, name);

        return address == IntPtr.Zero
            ? null
            : Marshal.GetDelegateForFunctionPointer<T>(address);
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(JavaAccessBridgeApi));
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr LoadLibrary(string lpFileName);

    /// <summary>
    /// GetProcAddress only takes export names as ANSI strings, hence CharSet.Ansi here, while
    /// LoadLibrary uses the Unicode form.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern IntPtr GetProcAddress(IntPtr hModule,string lpProcName);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool FreeLibrary(IntPtr hModule);

    /// <summary>
    /// Every bridge export is bound with Cdecl; contexts and Java objects travel as 64-bit long
    /// values and VM ids as int.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void WindowsRunDelegate();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int IsJavaWindowDelegate(IntPtr hwnd);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetAccessibleContextWithFocusDelegate(
        IntPtr hwnd,
        out int vmId,
        out long accessibleContext);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private delegate int GetAccessibleContextInfoDelegate(
        int vmId,
        long accessibleContext,
        out AccessibleContextInfo info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate long GetAccessibleChildFromContextDelegate(int vmId, long accessibleContext, int index);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetAccessibleTextInfoDelegate(
        int vmId,
        long accessibleText,
        out AccessibleTextInfo textInfo,
        int x,
        int y);

    /// <summary>
    /// SizeParamIndex = 5 points at len, the sixth parameter, which tells the marshaler how many
    /// UTF-16 units the array holds.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private delegate int GetAccessibleTextRangeDelegate(
        int vmId,
        long accessibleText,
        int start,
        int end,
        [Out]
        [MarshalAs(
            UnmanagedType.LPArray,
            ArraySubType = UnmanagedType.U2,
            SizeParamIndex = 5)]
        char[] text,
        short len);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ReleaseJavaObjectDelegate(
        int vmId,
        long javaObject);

    /// <summary>
    /// The text is marshaled as a NUL-terminated UTF-16 string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private delegate int SetTextContentsDelegate(
        int vmId,
        long accessibleContext,
        [MarshalAs(UnmanagedType.LPWStr)] string text);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SetCaretPositionDelegate(int vmId, long accessibleContext, int position);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int IsSameObjectDelegate(int vmId, long first, long second);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int RequestFocusDelegate(int vmId, long accessibleContext);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int SelectTextRangeDelegate(int vmId, long accessibleContext, int start, int end);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int GetAccessibleActionsDelegate(int vmId, long accessibleContext, IntPtr actions);

    /// <summary>
    /// failure is an out value that DoAccessibleAction discards.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int DoAccessibleActionsDelegate(
        int vmId,
        long accessibleContext,
        IntPtr actionsToDo,
        out int failure);
}
