/*
 * Reads the text and caret of the focused component in the foreground Java window. The constructor
 * requires Windows, runs the user-level Access Bridge configuration and then loads the bridge DLL,
 * so a failure in any of these makes construction throw. GetTextBox checks a fixed chain:
 * foreground window, process info, Java-window check, focused context and context info. It then
 * hands the focused context to JavaAccessibleTextReader with a depth limit. Each failed step ends
 * with FoundResult false and the collected log, and once the focused context has been obtained it
 * is released in every outcome.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader.JavaAccessBridge;

public sealed class JavaAccessBridgeTextBoxReader :
    ITextBoxReader,
    IDisposable
{
    private const int MaxTraversalDepth = 8;

    private readonly JavaAccessBridgeApi _bridge;
    private readonly JavaAccessibleTextReader _textReader;
    private bool _disposed;

    internal JavaAccessBridgeApi Bridge => _bridge;
    internal JavaAccessibleTextReader TextReader => _textReader;

    public JavaAccessBridgeTextBoxReader(
        ILogger logger,
        string? bridgeDllPath = null)
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            throw new PlatformNotSupportedException(
                "Java Access Bridge is only available on Windows.");
        }

        AccessibilityPropertiesConfigurator.EnsureConfigured(logger);

        _bridge = new JavaAccessBridgeApi(
            bridgeDllPath ?? GetDefaultBridgeDllPath());

        _textReader = new JavaAccessibleTextReader(_bridge);
    }

    private static string GetDefaultBridgeDllPath()
    {
        var packagedDll = Path.Combine(
            AppContext.BaseDirectory,
            "windowsaccessbridge-64.dll");

        // A DLL shipped next to the application wins; otherwise the bare file name is left to
        // LoadLibrary's normal search order. Only the 64-bit file name is tried.
        return File.Exists(packagedDll)
            ? packagedDll
            : "windowsaccessbridge-64.dll";
    }

    public TextBoxResult GetTextBox()
    {
        var log = new StringBuilder();
        var hwnd = ForegroundWindowInfoProvider.GetForegroundWindow();

        var result = new TextBoxResult
        {
            FoundResult = false,
            NativeWindowHandle = hwnd
        };

        // A disposed reader still returns a result carrying the foreground handle rather than
        // throwing.
        if (_disposed)
        {
            return NotFound(
                result,
                log,
                "JavaAccessBridgeTextBoxReader has been disposed.");
        }

        if (hwnd == IntPtr.Zero)
        {
            return NotFound(result, log, "No foreground window.");
        }

        ForegroundWindowInfoProvider.FillProcessInformation(result, hwnd, log);

        // Both start at zero so the finally call does nothing when no context was obtained;
        // contextToRelease is set only after TryGetFocusedContext succeeds.
        var vmId = 0;
        long contextToRelease = 0;

        try
        {
            if (!_bridge.IsJavaWindow(hwnd))
            {
                return NotFound(
                    result,
                    log,
                    "Foreground window is not a Java Access Bridge window.");
            }

            if (!_bridge.TryGetFocusedContext(hwnd, out vmId, out var focusedContext))
            {
                return NotFound(
                    result,
                    log,
                    "Could not get focused Java AccessibleContext.");
            }

            contextToRelease = focusedContext;

            if (!_bridge.TryGetContextInfo(vmId, focusedContext, out var contextInfo))
            {
                return NotFound(
                    result,
                    log,
                    "Could not get AccessibleContextInfo for focused Java object.");
            }

            var readResult = _textReader.TryReadFromContextTree(
                vmId,
                focusedContext,
                contextInfo,
                log,
                MaxTraversalDepth);

            if (!readResult.Success)
            {
                return NotFound(
                    result,
                    log,
                    "Neither the focused Java object nor its descendants " +
                    "expose readable AccessibleText.");
            }

            result.FoundResult = true;
            result.Text = readResult.Text;
            result.Caret = readResult.Caret;
            result.Log = log.ToString();

            return result;
        }
        catch (Exception exception)
        {
            // Exceptions from the bridge, including ObjectDisposedException after a concurrent
            // Dispose, come back as a not-found result with the exception text in the log.
            log.AppendLine("Exception while reading Java Access Bridge text:");
            log.AppendLine(exception.ToString());

            result.FoundResult = false;
            result.Log = log.ToString();

            return result;
        }
        finally
        {
            _bridge.SafeReleaseObject(vmId, contextToRelease);
        }
    }

    /// <summary>
    /// Disposing frees the bridge library that the text reader shares; any later GetTextBox call
    /// returns a not-found result.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;
        _bridge.Dispose();
        GC.SuppressFinalize(this);
    }

    private static TextBoxResult NotFound(
        TextBoxResult result,
        StringBuilder log,
        string reason)
    {
        log.AppendLine(reason);

        result.FoundResult = false;
        result.Log = log.ToString();

        return result;
    }
}
