/*
 * Treats the install as per-user when the executable's path starts with the current user's profile
 * folder path, and as per-machine otherwise; AutoUpdate uses this to pick the installer mode.
 */
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.OnlineService;

public class InstallationType : IInstallationType
{
    private readonly ApplicationInformation applicationInformation;

    public InstallationType(ApplicationInformation applicationInformation)
    {
        this.applicationInformation = applicationInformation;
    }

    public bool IsPerUserInstallation()
    {
        string localFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return applicationInformation.ExeFile.StartsWith(localFolder);
    }
}
