using System.ComponentModel;
using Mibevex.Sun.CrashReport;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.CrashReport;

public sealed class CrashReportFileTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("crash-report-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    internal static Sun.Shared.Model.CrashReport NewReport() => new()
    {
        Id = Guid.NewGuid(),
        ApplicationName = "SunWin",
        Username = "tester",
        Version = new CrashVersion { Major = 1, Minor = 2, Build = 3, Revision = 4 },
        CrashTimeUtc = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc),
        ErrorMessage = "System.InvalidOperationException: boom",
        OptionalInformation = new Dictionary<string, string>
        {
            { "FILE:Log", "log.txt" },
            { "SystemInformation", "Machine Name: test" },
        },
    };

    [Fact]
    public async Task ACrashInTheClientIsWrittenWithItsLogAndReadBackByTheCrashReporter()
    {
        string logFile = Path.Combine(folder, "Log", "log.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(logFile)!);
        File.WriteAllText(logFile, "line one\nline two");
        var reporter = new ReportCrash(new CrashReportPaths { HistoryFolder = Path.Combine(folder, "History"), LogFile = logFile });

        try
        {
            reporter.Report(new InvalidOperationException("boom"), "anna", new Version(1, 2, 3, 4));
        }
        catch (Win32Exception) when (!OperatingSystem.IsWindows())
        {
            // Last, it starts the crash-report program, a Windows executable that isn't here.
        }
        string reportFile = Path.Combine(Assert.Single(Directory.GetDirectories(Path.Combine(folder, "History"))), "CrashReport.json");
        var read = await CrashReportFileReader.ReadCrashReportFile(reportFile, NullLogger.Instance);

        Assert.NotNull(read);
        Assert.Equal("anna", read.Username);
        Assert.Equal(4, read.Version.Revision);
        Assert.StartsWith("System.InvalidOperationException: boom", read.ErrorMessage);
        // The crash reporter finds the log beside the report.
        Assert.Equal("line one\nline two", File.ReadAllText(Path.Combine(Path.GetDirectoryName(reportFile)!, read.OptionalInformation["FILE:Log"])));
    }

    [Fact]
    public async Task PreparedReportIsQueuedAndReadBackTheSame()
    {
        string reportFolder = Directory.CreateDirectory(Path.Combine(folder, "History", "20261213100000")).FullName;
        File.WriteAllText(Path.Combine(reportFolder, "log.txt"), "line one\nline two");
        var report = NewReport();

        await PrepareCrashReport.ForSending(report, reportFolder, sendLogFile: true, sendSystemInformations: false);
        var queue = new CrashReportQueueController(new CrashReportPaths { SendQueueFolder = Path.Combine(folder, "Queue") }, null!, NullLogger<CrashReportQueueController>.Instance);
        queue.Enqueue(report);
        var read = await CrashReportFileReader.ReadCrashReportFile(Path.Combine(folder, "Queue", "20261213100000", "CrashReport.json"), NullLogger.Instance);

        Assert.NotNull(read);
        Assert.Equal(report.Id, read.Id);
        Assert.Equal(report.CrashTimeUtc, read.CrashTimeUtc);
        Assert.Equal(4, read.Version.Revision);
        Assert.Equal(report.ErrorMessage, read.ErrorMessage);
        Assert.Equal(new Dictionary<string, string> { { "Log", "line one\nline two" } }, read.OptionalInformation);
    }

    [Fact]
    public async Task FileOutsideTheReportFolderIsNotInlined()
    {
        string reportFolder = Directory.CreateDirectory(Path.Combine(folder, "report")).FullName;
        File.WriteAllText(Path.Combine(folder, "secret.txt"), "secret");
        var report = NewReport();
        report.OptionalInformation["FILE:Log"] = Path.Combine("..", "secret.txt");

        await PrepareCrashReport.ForSending(report, reportFolder, sendLogFile: true, sendSystemInformations: true);

        Assert.False(report.OptionalInformation.ContainsKey("Log"));
        Assert.Equal(Path.Combine("..", "secret.txt"), report.OptionalInformation["FILE:Log"]);
    }
}
