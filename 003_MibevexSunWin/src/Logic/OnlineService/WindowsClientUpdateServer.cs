using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Interface;
using System.IO;

namespace Mibevex.SunWin.Logic.OnlineService;

/// <summary>
/// Asks the master server for the Windows client releases newer than this one and downloads their
/// installers. The update check runs before login, so it uses the anonymous client.
/// </summary>
public class WindowsClientUpdateServer : IWindowsClientUpdateServer
{
    private readonly IMasterClientFactory masterClientFactory;

    public WindowsClientUpdateServer(IMasterClientFactory masterClientFactory)
    {
        this.masterClientFactory = masterClientFactory;
    }

    public async Task<IEnumerable<WindowsClientUpdate>> GetUpdates(Version version)
    {
        return await masterClientFactory.CreateAnonymous().GetWindowsUpdatesAsync(
            version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision));
    }

    public async Task<byte[]> GetInstaller(WindowsClientUpdate update, IProgress<float> progress, CancellationToken cancellationToken)
    {
        using FileResponse response = await masterClientFactory.CreateAnonymous().GetWindowsInstallerAsync(update.Id, cancellationToken);

        long? length = null;
        if (response.Headers.TryGetValue("Content-Length", out var values) && long.TryParse(values.FirstOrDefault(), out var parsed) && parsed > 0)
        {
            length = parsed;
        }

        using var installer = new MemoryStream();
        var buffer = new byte[81920];
        int read;
        while ((read = await response.Stream.ReadAsync(buffer, cancellationToken)) > 0)
        {
            installer.Write(buffer, 0, read);
            if (length != null)
            {
                progress?.Report(Math.Min(1f, (float)installer.Length / length.Value));
            }
        }
        progress?.Report(1f);

        return installer.ToArray();
    }
}
