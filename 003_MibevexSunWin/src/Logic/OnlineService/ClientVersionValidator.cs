/*
 * Gates the client on reaching the server. It first sends the crash report queue, treating a
 * failure as no connection, then runs the update check. It returns true only when no update is
 * being installed and no mandatory update was refused.
 */
using Mibevex.Sun.CrashReport.Logic;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService;

public class ClientVersionValidator
{
    private readonly AutoUpdate autoUpdate;
    private readonly CrashReportQueueController crashReportQueue;
    private readonly ILogger<ClientVersionValidator> logger;

    public ClientVersionValidator(AutoUpdate autoUpdate, CrashReportQueueController crashReportQueue, ILogger<ClientVersionValidator> logger)
    {
        this.autoUpdate = autoUpdate;
        this.crashReportQueue = crashReportQueue;
        this.logger = logger;
    }

    public event EventHandler OnInstallingUpdate;

    /// <summary>
    /// Any exception from sending the queue or from the update check yields false, while
    /// NoUpdateAvailable and SkippedUpdate yield true.
    /// </summary>
    public async Task<bool> IsClientVersionUpToDate()
    {
        bool canConnect = false;
        try
        {
            await crashReportQueue.SendQueue();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to connect to the server to send crash report queue");
            return canConnect;
        }

        try
        {
            AutoUpdate.UpdateResult updateResult = await autoUpdate.CheckForUpdates();
            if (updateResult == AutoUpdate.UpdateResult.InstallingUpdate)
            {
                canConnect = false;
                // Subscribers learn that the installer was launched, since the false return alone
                // cannot tell that apart from a connection failure.
                OnInstallingUpdate?.Invoke(this, EventArgs.Empty);
            }
            else if (updateResult == AutoUpdate.UpdateResult.CancelledMandatoryUpdate)
            {
                canConnect = false;
            }
            else
            {
                canConnect = true;
            }

        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to connect to the server and check for updates");
        }

        return canConnect;
    }
}
