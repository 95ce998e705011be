/*
 * Relaunches the program's own executable to show a crash report and opens files with the shell's
 * associated program.
 */
using System.Diagnostics;
using System.Reflection;
using WPFLocalizeExtension.Engine;

namespace Mibevex.Sun.CrashReport.Logic;

public static class CrashReportApplication
{
    public static void Start(string crashReportFile)
    {
        string? appLocation = Assembly.GetExecutingAssembly().Location;
        // When the executing assembly is a .dll, the last three characters are swapped for "exe",
        // so a path ending in "Sun.CrashReport.dll" ends in "Sun.CrashReport.exe".
        if (appLocation.EndsWith(".dll"))
            appLocation = appLocation[..^3] + "exe";

        string applicationLocation = new Uri(appLocation)!.LocalPath;
        string language = LocalizeDictionary.Instance.Culture.Name;

        ProcessStartInfo startInfo = new(applicationLocation);
        // Both values are quoted so that paths and culture names with spaces reach the new process
        // as single arguments.
        startInfo.Arguments = $"\"{crashReportFile}\" --language=\"{language}\"";

        new Process { StartInfo = startInfo }.Start();
    }

    public static void OpenFile(string file)
    {
        ProcessStartInfo startInfo = new();
        startInfo.UseShellExecute = true;
        startInfo.FileName = "\"" + file + "\"";
        new Process { StartInfo = startInfo }.Start();
    }
}
