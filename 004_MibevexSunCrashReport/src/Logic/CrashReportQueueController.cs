/*
 * Keeps a file-system queue of crash reports that still have to be uploaded. Each report lives in
 * its own subfolder of SendQueueFolder, named from its UTC crash time to the second, as
 * CrashReport.json. Enqueue and RemoveFromQueue compute the same folder name, so the format
 * strings must stay identical. SendQueue walks the subfolders one at a time, reads each file back
 * through CrashReportFileReader, uploads it through CrashReportSender, and deletes the folder
 * afterwards.
 */
using Mibevex.Sun.CrashReport.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.IO;

namespace Mibevex.Sun.CrashReport.Logic;

public class CrashReportQueueController
{
    private readonly CrashReportPaths crashReportPaths;
    private readonly CrashReportSender sender;
    private readonly ILogger<CrashReportQueueController> logger;

    public CrashReportQueueController(CrashReportPaths crashReportPaths, CrashReportSender sender, ILogger<CrashReportQueueController> logger)
    {
        this.crashReportPaths = crashReportPaths;
        this.sender = sender;
        this.logger = logger;
    }

    public void Enqueue(Shared.Model.CrashReport crashReport)
    {
        // The format yields 14 digits: a crash at 14:05:09 gives a name ending in "140509". Two
        // reports from the same second share a folder, so the later one replaces the earlier.
        string crashReportDirectory = Path.Combine(crashReportPaths.SendQueueFolder!, crashReport.CrashTimeUtc.ToString("yyyyMMddHHmmss"));
        if (Directory.Exists(crashReportDirectory))
            Directory.Delete(crashReportDirectory, true);

        Directory.CreateDirectory(crashReportDirectory);
        string crashReportFileContent = JsonConvert.SerializeObject(crashReport, Formatting.Indented);
        File.WriteAllText(Path.Combine(crashReportDirectory, "CrashReport.json"), crashReportFileContent);
    }

    public async Task SendQueue()
    {
        if (!Directory.Exists(crashReportPaths.SendQueueFolder))
            return;

        IEnumerable<string> directories = Directory.EnumerateDirectories(crashReportPaths.SendQueueFolder!, "*", SearchOption.TopDirectoryOnly);
        logger.LogInformation($"Starts to send {directories.Count()} crash reports");

        // Folders are sent one after another, and an upload exception from Send stops the loop at
        // that folder.
        foreach (string? directory in directories)
        {
            await SendDirectory(directory);
        }
    }

    private async Task SendDirectory(string crashReportDirectory)
    {
        string crashReportFile = Path.Combine(crashReportDirectory, "CrashReport.json");
        if (File.Exists(crashReportFile))
        {
            logger.LogInformation("Sends crash report: " + crashReportFile);
            await SendCrashReportFile(crashReportFile);
        }
        else
            logger.LogInformation("No crash report found in: " + crashReportDirectory);

        // The folder is deleted even when the file was missing or failed validation. If the upload
        // threw, this line is never reached and the folder stays queued.
        logger.LogInformation("Deletes (cleans up): " + crashReportDirectory);
        Directory.Delete(crashReportDirectory, true);
    }

    private async Task SendCrashReportFile(string crashReportFile)
    {
        Shared.Model.CrashReport? crashReport = await CrashReportFileReader.ReadCrashReportFile(crashReportFile, logger);
        if (crashReport != null)
            await sender.Send(crashReport);
    }

    public void RemoveFromQueue(Shared.Model.CrashReport crashReport)
    {
        string crashReportDirectory = Path.Combine(crashReportPaths.SendQueueFolder!, crashReport.CrashTimeUtc.ToString("yyyyMMddHHmmss"));
        if (Directory.Exists(crashReportDirectory))
            Directory.Delete(crashReportDirectory, true);
    }
}
