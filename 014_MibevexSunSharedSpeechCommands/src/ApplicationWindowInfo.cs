namespace Mibevex.Sun.Shared.SpeechCommands;

/// <summary>
/// Snapshot of the Windows foreground application used to scope speech commands to the
/// current work context. The host-reported focused window can be a thin client such as
/// mstsc.exe, which is a useful main filter, but useless as the main filter for every
/// application running inside that session.
/// </summary>
public record ApplicationWindowInfo(
    string ProcessName,
    string ExecutablePath,
    string WindowTitle)
{
    /// <summary>
    /// Hosts whose executable name says little about the work shown; GetSuggestedFilter prefers the
    /// window title for these.
    /// </summary>
    private static readonly HashSet<string> GenericHostExecutables = new(StringComparer.OrdinalIgnoreCase)
    {
        "java.exe",
        "javaw.exe",
        "mstsc.exe",
        "msrdc.exe",
        "wfica32.exe",
        "cdviewer.exe",
        "vmconnect.exe",
        "applicationframehost.exe",
        "rundll32.exe",
        "dllhost.exe"
    };

    /// <summary>
    /// Filter precedence: a path compares whole paths, a ".exe" name compares file names, a bare
    /// name compares the process name, and anything else is a title substring match.
    /// </summary>
    public bool Matches(string applicationFilter)
    {
        var filter = NormalizeFilter(applicationFilter);
        // An empty or whitespace filter never matches, rather than matching everything.
        if (filter.Length == 0)
        {
            return false;
        }

        // With no executable path, the file name is rebuilt from ProcessName, e.g. "notepad" gives
        // "notepad.exe".
        var executableFile = !string.IsNullOrEmpty(ExecutablePath)
            ? Path.GetFileName(ExecutablePath)
            : ProcessName + ".exe";

        // A slash or backslash marks a full path, which needs ExecutablePath to compare against.
        if (filter.Contains('\\') || filter.Contains('/'))
        {
            if (string.IsNullOrEmpty(ExecutablePath))
            {
                return false;
            }

            return string.Equals(
                NormalizePath(filter),
                NormalizePath(ExecutablePath),
                StringComparison.OrdinalIgnoreCase);
        }

        if (filter.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            return string.Equals(filter, executableFile, StringComparison.OrdinalIgnoreCase);
        }

        if (string.Equals(filter, ProcessName, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(filter, Path.GetFileNameWithoutExtension(executableFile), StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // As a last resort, "IntelliJ" matches any window whose title contains it, ignoring case.
        return !string.IsNullOrEmpty(WindowTitle) &&
               WindowTitle.Contains(filter, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Suggests main filter for "add application" in the UI. Generic hosts such as java.exe or
    /// mstsc.exe fall back to window title, because the title is the context that distinguishes
    /// e.g. Intellij from Eclipse.
    /// </summary>
    public string GetSuggestedFilter()
    {
        var executable = !string.IsNullOrEmpty(ExecutablePath)
            ? Path.GetFileName(ExecutablePath)
            : string.IsNullOrEmpty(ProcessName)
                ? ""
                : ProcessName + ".exe";

        // An unknown executable also falls back to the title; with no title the executable
        // (possibly "") is returned.
        if (executable.Length == 0 || GenericHostExecutables.Contains(executable))
        {
            if (!string.IsNullOrWhiteSpace(WindowTitle))
            {
                return WindowTitle.Trim();
            }
        }

        return executable.ToLowerInvariant();
    }

    /// <summary>
    /// Normalizes a filter entered by the user.
    /// </summary>
    public static string NormalizeFilter(string? applicationFilter)
    {
        if (string.IsNullOrWhiteSpace(applicationFilter))
        {
            return string.Empty;
        }

        // Quotes are trimmed between two trims so that ' "C:\x.exe" ' becomes C:\x.exe; %VARS% are
        // expanded afterwards.
        return Environment.ExpandEnvironmentVariables(applicationFilter.Trim().Trim('"').Trim());
    }

    /// <summary>
    /// Unifies separators, resolves relative parts and drops a trailing backslash before
    /// comparison.
    /// </summary>
    private static string NormalizePath(string path)
    {
        try
        {
            return Path.GetFullPath(path.Replace('/', '\\')).TrimEnd('\\');
        }
        catch (Exception)
        {
            // An invalid path is compared as typed instead of throwing.
            return path;
        }
    }
}
