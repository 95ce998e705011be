using Mibevex.Master.ApiClient;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Online;

/// <summary>
/// The version check of a first connect (ClientVersionValidator: crash queue, then AutoUpdate
/// through WindowsClientUpdateServer). The update window and the msiexec run are Windows only, so
/// a user who accepts or closes it and an installer that keeps the bytes stand in for them.
/// </summary>
public class UpdateTests
{
    private sealed class User(bool accepts) : IUpdateAvailableUserInterface
    {
        private readonly CancellationTokenSource rejected = new();
        public List<WindowsClientUpdate> Offered { get; } = [];
        public List<float> Progress { get; } = [];
        public IProgress<float> DownloadProgress => new SynchronousProgress(Progress.Add);

        public Task WaitForUserAcceptance(IEnumerable<WindowsClientUpdate> updates, bool isPerUserInstallation, Version fromVersion)
        {
            Offered.AddRange(updates);
            if (!accepts)
            {
                rejected.Cancel();
            }
            rejected.Token.ThrowIfCancellationRequested();
            return Task.CompletedTask;
        }

        public CancellationToken GetUserRejectToken() => rejected.Token;
        public void Close() { }
        public void Dispose() { }
    }

    private sealed class SynchronousProgress(Action<float> report) : IProgress<float>
    {
        public void Report(float value) => report(value);
    }

    private sealed class Installer : IInstallUpdate, IInstallationType
    {
        public (WindowsClientUpdate Update, byte[] Bytes)? Installed { get; private set; }
        public void RunInstaller(WindowsClientUpdate update, byte[] installerBytes, bool asPerUserInstallation, CancellationToken cancellationToken) => Installed = (update, installerBytes);
        public bool IsPerUserInstallation() => true;
    }

    private static ClientVersionValidator Validator(OnlineTestHost host, User user, Installer installer, string queueFolder) =>
        new(new AutoUpdate(new UserInformation(), new ApplicationInformation { Version = new Version(1, 2, 0, 0) }, new WindowsClientUpdateServer(host.MasterClientFactory),
                user, installer, installer, NullLogger<AutoUpdate>.Instance),
            new CrashReportQueueController(new CrashReportPaths { SendQueueFolder = queueFolder }, new CrashReportSender(host.MasterClientFactory.CreateAnonymous(), NullLogger<CrashReportSender>.Instance), NullLogger<CrashReportQueueController>.Instance),
            NullLogger<ClientVersionValidator>.Instance);

    [Fact]
    public async Task TheNewestVersionOnTheServerIsOfferedDownloadedAndInstalled()
    {
        await using var host = await OnlineTestHost.StartAsync();
        host.State.AddRelease(new Version(1, 1, 0, 0), false, "old", [1]);
        host.State.AddRelease(new Version(1, 3, 0, 0), false, "fixes", [2]);
        var newest = Enumerable.Range(0, 300_000).Select(i => (byte)i).ToArray();
        host.State.AddRelease(new Version(2, 0, 0, 0), false, "new speechbar", newest);
        var user = new User(accepts: true);
        var installer = new Installer();
        var validator = Validator(host, user, installer, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        var installing = false;
        validator.OnInstallingUpdate += (s, e) => installing = true;

        Assert.False(await validator.IsClientVersionUpToDate());

        Assert.True(installing);
        Assert.Equal(["2.0.0.0", "1.3.0.0"], user.Offered.Select(x => x.Version));
        Assert.Equal("2.0.0.0", installer.Installed?.Update.Version);
        Assert.Equal(newest, installer.Installed?.Bytes);
        Assert.Equal(1f, user.Progress.Last());
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public async Task DecliningAMandatoryUpdateKeepsTheClientFromConnectingAnOptionalOneDoesNot(bool isMandatory, bool connects)
    {
        await using var host = await OnlineTestHost.StartAsync();
        host.State.AddRelease(new Version(1, 3, 0, 0), isMandatory, "security fix", [2]);
        var installer = new Installer();

        Assert.Equal(connects, await Validator(host, new User(accepts: false), installer, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).IsClientVersionUpToDate());
        Assert.Null(installer.Installed);
    }
}
