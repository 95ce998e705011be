/*
 * Uploads crash reports to the server through the master API client. Send lets failures propagate
 * to the caller. TrySend turns any exception into a logged warning and a false result, and
 * MainWindowViewModel uses that to decide whether to keep the queued copy.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.CrashReport.Logic;

public class CrashReportSender
{
    private readonly IMasterClient masterClient;
    private readonly ILogger<CrashReportSender> logger;

    public CrashReportSender(IMasterClient masterClient, ILogger<CrashReportSender> logger)
    {
        this.masterClient = masterClient;
        this.logger = logger;
    }

    public async Task<bool> TrySend(Shared.Model.CrashReport crashReport)
    {
        try
        {
            await Send(crashReport);
            return true;
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Failed to send crash report {CrashReportId} to server", crashReport.Id);
            return false;
        }
    }

    public async Task Send(Shared.Model.CrashReport crashReport)
    {
        logger.LogInformation("Sends crash report {CrashReportId} to server", crashReport.Id);
        await masterClient.UploadCrashReportAsync(crashReport);
    }
}
