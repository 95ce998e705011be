/*
 * Writes a crash report for an exception and then launches the separate reporter on it. Report
 * creates a history folder named after the UTC crash time and copies the current log file into it
 * when one exists. It then serializes a CrashReport, holding the user, version, exception text and
 * a system summary, to indented JSON in the same folder. Finally it passes that JSON path to
 * CrashReportApplication.Start. GetSystemInformation builds the summary text from process,
 * environment, RAM and CPU data.
 */
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.CrashReport.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Mibevex.Sun.CrashReport;

public class ReportCrash(CrashReportPaths crashReportFolders)
{
    private readonly CrashReportPaths crashReportPaths = crashReportFolders;


    public void Report(Exception exception, string username, Version? version)
    {
        var timestamp = DateTime.UtcNow;
        // The format yyyyMMddHHmmss gives one folder per second, so a crash at 13:05:09 gives a
        // name ending in 130509. Two reports within the same second share a folder.
        var historyFolder = Path.Combine(crashReportPaths.HistoryFolder, timestamp.ToString("yyyyMMddHHmmss"));

        // If history folder doesn't exist
        if (!Directory.Exists(historyFolder))
        {
            // Create it
            Directory.CreateDirectory(historyFolder);
        }

        var logFilePath = Path.Combine(historyFolder, "log.txt");
        // The log is copied only when LogFile is set and the file exists. File.Copy without
        // overwrite throws if log.txt is already in the folder.
        if (!string.IsNullOrWhiteSpace(crashReportPaths.LogFile) && File.Exists(crashReportPaths.LogFile))
        {
            File.Copy(crashReportPaths.LogFile, logFilePath);
        }

        // The FILE:Log entry stores only the name log.txt, relative to the history folder, and it
        // is added even when no log was copied. ErrorMessage uses exception.ToString(), so it
        // carries the type, message, inner exceptions and stack trace.
        var crashSerialized = JsonConvert.SerializeObject(new Shared.Model.CrashReport
        {
            Id = Guid.NewGuid(),
            CrashTimeUtc = timestamp,
            ApplicationName = "SunWin",
            Username = username,
            Version = new CrashVersion
            {
                Major = version.Major,
                Minor = version.Minor,
                Build = version.Build,
                Revision = version.Revision
            },
            ErrorMessage = exception.ToString(),
            OptionalInformation = new Dictionary<string, string>
            {
                { "FILE:Log", Path.GetFileName(logFilePath) },
                { "SystemInformation", GetSystemInformation() },
            }
        }, Formatting.Indented);
        var zipPathAndFilename = Path.Combine(historyFolder, "CrashReport.json");
        File.WriteAllText(zipPathAndFilename, crashSerialized, Encoding.UTF8);

        // Only the JSON path is passed on; the copied log is found as a sibling file in the same
        // folder.
        CrashReportApplication.Start(zipPathAndFilename);
    }

    private static string GetSystemInformation()
    {
        var process = Process.GetCurrentProcess();
        var executingAssembly = Assembly.GetEntryAssembly();
        // Both sides are local time, since Process.StartTime is reported in local time.
        var programUptime = DateTime.Now - process.StartTime;
        var windowsVersion = Environment.OSVersion.ToString();

        var builder = new StringBuilder();
        builder.AppendLine($"Current Date/Time: {DateTime.Now.ToString()}");
        builder.AppendLine($"Windows version: {windowsVersion}");
        builder.AppendLine($"Is 64 Bit Operating System: {Environment.Is64BitOperatingSystem.ToString()}");
        builder.AppendLine($"Machine Name: {Environment.MachineName}");
        builder.AppendLine($"Windows User Name: {Environment.UserName}");
        builder.AppendLine($"Executable: {executingAssembly?.Location}");
        builder.AppendLine($"Process Name: {Process.GetCurrentProcess().ProcessName}");
        builder.AppendLine($"PID: {Process.GetCurrentProcess().Id.ToString()}");
        builder.AppendLine($"Is 64 bit process: {Environment.Is64BitProcess.ToString()}");
        builder.AppendLine($"Version: {executingAssembly?.GetName().Version?.ToString()}");
        builder.AppendLine($"Program Start Date/Time: {process.StartTime.ToString()}");
        // TotalHours covers the whole span, while Minutes and Seconds are components. For example,
        // 25 h 10 min 5 s prints as 25 hours 10 mins 5 secs.
        builder.AppendLine($"Program Uptime: {programUptime.TotalHours.ToString("0")} hours {programUptime.Minutes.ToString("0")} mins {programUptime.Seconds.ToString("0")} secs");
        builder.AppendLine($"Thread Count: {Process.GetCurrentProcess().Threads.Count.ToString()}");
        builder.AppendLine($"CLR Version: {Environment.Version.ToString()}");

        Dictionary<string, string> ramInformation = RamInfo.Read();
        // Entries are joined by a newline and a dash. The first entry stays on the Ram line, the
        // rest follow as list items, and each value is in single quotes.
        builder.AppendLine($"Ram: {string.Join("\n - ", ramInformation.Select(x => x.Key + ": '" + x.Value + $"'"))}");

        Dictionary<string, string> cpuInformation = CpuInfo.Read();
        builder.AppendLine($"CPU: {string.Join("\n - ", cpuInformation.Select(x => x.Key + ": '" + x.Value + $"'"))}");

        return builder.ToString();
    }

}
