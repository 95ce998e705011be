/*
 * Stands in for the update server with fixed data. It ignores the requested version and always
 * offers the same two optional updates. It simulates a download before returning an installer read
 * from a local file.
 */
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Interface;
using System.IO;


namespace Mibevex.SunWin.Logic.OnlineService;

public class DummyWindowsClientUpdateServer : IWindowsClientUpdateServer
{
    /// <summary>
    /// Reports progress from 0.00 to 0.99 in 100 steps about 10 ms apart, roughly one second in
    /// total, and checks the cancellation token at each step. A value of 1.0 is never reported
    /// here.
    /// </summary>
    public async Task<byte[]> GetInstaller(WindowsClientUpdate update, IProgress<float> progress, CancellationToken cancellationToken)
    {
        for (int i = 0; i < 100; i++)
        {
            progress?.Report(i / 100f);
            cancellationToken.ThrowIfCancellationRequested();
            await Task.Delay(10);
        }

        return File.ReadAllBytes(@"C:\Users\devuser\Downloads\Mibevex Sun v0.8.4.0.msi");
    }

    public async Task<IEnumerable<WindowsClientUpdate>> GetUpdates(Version version)
    {
        await Task.Delay(100);
        return new List<WindowsClientUpdate>
        {
            new WindowsClientUpdate
            {
                ChangeLog = "Mibevex SUN Version 0.9" + Environment.NewLine +
                    "The new cool stuff in this version, is it nearly have all auto update up and running!" + Environment.NewLine +
                    "Changelog:" + Environment.NewLine +
                    "- Added: Auto update UI" + Environment.NewLine +
                    "- Added: Auto update code" + Environment.NewLine +
                    "- Updated: Better UI's" + Environment.NewLine +
                    "- Bugfix: All the errors" + Environment.NewLine,
                DownloadUrl = "Dummy url",
                IsMandatory = false,
                ReleaseDate = DateTimeOffset.UtcNow,
                Version = new Version(0,9,0,0).ToString()
            }, new WindowsClientUpdate
            {
                ChangeLog = "Mibevex SUN Version 0.8.9" + Environment.NewLine +
                    "There is not much in this update, it is more small changes and adding bugs." + Environment.NewLine +
                    "Changelog:" + Environment.NewLine +
                    "- Added: Auto dummy update" + Environment.NewLine +
                    "- Added: Auto dummy version" + Environment.NewLine +
                    "- Anti-Bugfix: Inserted a bug",
                DownloadUrl = "Dummy url",
                IsMandatory = false,
                ReleaseDate = DateTimeOffset.UtcNow,
                Version = new Version(0, 8, 9, 0).ToString()
            }
        };
    }
}
