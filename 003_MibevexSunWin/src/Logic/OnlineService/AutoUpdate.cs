/*
 * Decides whether and how the client updates itself. It asks the update server for updates newer
 * than the running version, has the UI wait for the user to accept, downloads the first listed
 * update with progress reported to the UI, and hands the bytes to the installer runner. Download
 * and install are cancelled through the UI's reject token. An OperationCanceledException from any
 * step in the try block is mapped to a skipped or cancelled-mandatory result.
 */
using System.Reflection;
using Microsoft.Extensions.Logging;

using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Mibevex.Master.ApiClient;

namespace Mibevex.SunWin.Logic.OnlineService;

public class AutoUpdate
{
    private readonly IWindowsClientUpdateServer updateServer;
    private readonly IUpdateAvailableUserInterface ui;
    private readonly IInstallUpdate installUpdate;
    private readonly IInstallationType installationType;
    private readonly ILogger<AutoUpdate> logger;
    private readonly UserInformation userInformation;
    private readonly Version currentVersion;

    public AutoUpdate (UserInformation userInformation, ApplicationInformation appInfo, IWindowsClientUpdateServer updateServer, IUpdateAvailableUserInterface ui,
        IInstallUpdate installUpdate, IInstallationType installationType, ILogger<AutoUpdate> logger)
    {
        this.userInformation = userInformation;
        this.currentVersion = appInfo.Version;
        this.updateServer = updateServer;
        this.ui = ui;
        this.installUpdate = installUpdate;
        this.installationType = installationType;
        this.logger = logger;
    }

    public enum UpdateResult
    {
        NoUpdateAvailable,
        InstallingUpdate,
        SkippedUpdate,
        CancelledMandatoryUpdate,
        IsPerMachineInstallation
    }

    /// <summary>
    /// Returns NoUpdateAvailable on an empty list, and otherwise depends on the user's answer. For
    /// example, two optional updates and a refusal yield SkippedUpdate, while a refused mandatory
    /// update on a per-user install yields CancelledMandatoryUpdate.
    /// </summary>
    public async Task<UpdateResult> CheckForUpdates()
    {
        logger.LogInformation($"Checks for updates (current version: {currentVersion})...");

        IEnumerable<WindowsClientUpdate> updates = await updateServer.GetUpdates(currentVersion);

        logger.LogInformation($"Found {updates.Count()} updates: {string.Join(", ", updates.Select(u => u.Version.ToString()))}");
        if (updates.Count() == 0)
        {
            return UpdateResult.NoUpdateAvailable;
        }

        // Per-machine installs still go ahead. The flag only changes what the UI is told and makes
        // InstallUpdate launch msiexec with ALLUSERS=1 instead of opening the package per user.
        bool isPerUserInstallation = true;
        if (!installationType.IsPerUserInstallation())
        {
            logger.LogInformation("Application is not installed in a user folder, will assume it is a per machine installation. " 
                + "Will warn the user they are using a per machine installation, and may require administrator rights. "
                + $"Installation position: {Assembly.GetExecutingAssembly().Location}");
            isPerUserInstallation = false;
        }

        try
        {
            logger.LogInformation("Asks user if they are ready to update");
            // A decline reaches the catch below only if this call throws
            // OperationCanceledException; any other exception propagates to the caller.
            await ui.WaitForUserAcceptance(updates, isPerUserInstallation, currentVersion);
            WindowsClientUpdate updateToInstall = updates.First();
            
            logger.LogInformation($"User is ready for update, will start the update to version {updates.First().Version}");

            logger.LogInformation($"Downloads the update...");
            byte[] installer = await updateServer.GetInstaller(updateToInstall, ui.DownloadProgress, ui.GetUserRejectToken());
            logger.LogInformation($"Download completed");

            installUpdate.RunInstaller(updateToInstall, installer, isPerUserInstallation, ui.GetUserRejectToken());
            ui.Close();
            return UpdateResult.InstallingUpdate;
        }
        catch (OperationCanceledException)
        {
            // A refusal counts as cancelling a mandatory update only outside development mode,
            // when any listed update is mandatory, and on a per-user install. A per-machine
            // install that refuses is reported as skipped.
            if (IsMandatoryUpdate(updates) && installationType.IsPerUserInstallation())
            {
                logger.LogInformation("User declined to update a mandatory update.");
                return UpdateResult.CancelledMandatoryUpdate;
            }
            
            logger.LogInformation("User declined to update a optional update.");
            return UpdateResult.SkippedUpdate;
        }   
    }

    private bool IsMandatoryUpdate(IEnumerable<WindowsClientUpdate> updates)
    {
        return !userInformation.DevelopmentMode && updates.Any(u => u.IsMandatory);
    }
}
