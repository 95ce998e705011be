/*
 * Loads a crash report JSON file and accepts it only if its required fields are filled in, and
 * gives back null for anything else.
 */
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.IO;

namespace Mibevex.Sun.CrashReport.Logic;

public class CrashReportFileReader
{
    public static async Task<Shared.Model.CrashReport?> ReadCrashReportFile(string crashReportFile, ILogger logger)
    {
        if (!File.Exists(crashReportFile))
            return null;

        // This read sits outside the try below, so an I/O failure reaches the caller instead of
        // being logged.
        string data = await ReadFile(crashReportFile);

        try
        {
            Shared.Model.CrashReport? crashReport = JsonConvert.DeserializeObject<Shared.Model.CrashReport>(data);
            if (crashReport == null)
                return null;

            if (crashReport.CrashTimeUtc == default ||
                crashReport.Version == null ||
                (crashReport.Version.Major == 0 && crashReport.Version.Minor == 0 && crashReport.Version.Revision == 0 && crashReport.Version.Build == 0) ||
                crashReport.OptionalInformation == null ||
                string.IsNullOrWhiteSpace(crashReport.ErrorMessage))
                return null;

            return crashReport;
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Failed to load crash report: " + crashReportFile);
        }

        return null;
    }

    public static async Task<string> ReadFile(string file)
    {
        using StreamReader reader = File.OpenText(file);
        return await reader.ReadToEndAsync();
    }
}
