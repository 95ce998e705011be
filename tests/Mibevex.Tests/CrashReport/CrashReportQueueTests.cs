using Mibevex.Master.ApiClient;
using Mibevex.StandInServer;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.CrashReport;

public sealed class CrashReportQueueTests : IDisposable
{
    private readonly string queueFolder = Directory.CreateTempSubdirectory("crash-queue-").FullName;

    public void Dispose() => Directory.Delete(queueFolder, true);

    private CrashReportQueueController NewQueue(Uri server) =>
        new(new CrashReportPaths { SendQueueFolder = queueFolder },
            new CrashReportSender(new MasterClient(null, new HttpClient { BaseAddress = server }), NullLogger<CrashReportSender>.Instance),
            NullLogger<CrashReportQueueController>.Instance);

    [Fact]
    public async Task QueuedReportIsSentAndRemoved()
    {
        await using var server = await StandInServer.StandInServer.StartAsync();
        var report = CrashReportFileTests.NewReport();
        var queue = NewQueue(server.GetBaseAddress());

        queue.Enqueue(report);
        Assert.Single(Directory.GetDirectories(queueFolder));
        await queue.SendQueue();

        Assert.Empty(Directory.GetDirectories(queueFolder));
        var received = server.GetStandInState().FindCrashReport(report.Id);
        Assert.NotNull(received);
        Assert.Equal(report.ErrorMessage, received.ErrorMessage);
    }

    [Fact]
    public async Task ReportIsKeptWhenTheUploadFails()
    {
        Uri address;
        await using (var stopped = await StandInServer.StandInServer.StartAsync())
            address = stopped.GetBaseAddress();
        var queue = NewQueue(address);

        queue.Enqueue(CrashReportFileTests.NewReport());
        await Assert.ThrowsAnyAsync<HttpRequestException>(queue.SendQueue);

        Assert.True(File.Exists(Path.Combine(queueFolder, "20261213100000", "CrashReport.json")));
    }

    [Fact]
    public async Task InvalidQueuedReportIsDroppedUnsent()
    {
        await using var server = await StandInServer.StandInServer.StartAsync();
        var report = CrashReportFileTests.NewReport();
        report.ErrorMessage = " ";
        var queue = NewQueue(server.GetBaseAddress());

        queue.Enqueue(report);
        await queue.SendQueue();

        Assert.Empty(Directory.GetDirectories(queueFolder));
        Assert.Null(server.GetStandInState().FindCrashReport(report.Id));
    }
}
