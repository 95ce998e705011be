using Mibevex.StandInServer;
using Mibevex.Sun.CrashReport.Logic;
using Mibevex.Sun.CrashReport.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.OnlineService.Login;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Online;

/// <summary>
/// The connect step of CheckServerConnectionCommand, through OnlineClient. The command itself
/// raises CanExecuteChanged through WPF's Application, and a login through OnlineClient reaches the
/// microphone check window (ValidateMicrophone) and, when it fails, a WinForms MessageBox, so those
/// stay untested here; their paths below are in LoginTests, and DictationTests logs in through
/// OnlineClient with a stored token and the microphone check window left out.
/// </summary>
public class OnlineClientTests
{
    private sealed class NoUpdateInstaller : IInstallUpdate, IInstallationType, IUpdateAvailableUserInterface
    {
        public void RunInstaller(Master.ApiClient.WindowsClientUpdate update, byte[] installerBytes, bool asPerUserInstallation, CancellationToken cancellationToken) => throw new InvalidOperationException("No update was expected");
        public bool IsPerUserInstallation() => true;
        public IProgress<float> DownloadProgress => new Progress<float>();
        public Task WaitForUserAcceptance(IEnumerable<Master.ApiClient.WindowsClientUpdate> updates, bool isPerUserInstallation, Version fromVersion) => throw new OperationCanceledException();
        public CancellationToken GetUserRejectToken() => default;
        public void Close() { }
        public void Dispose() { }
    }

    [Fact]
    public async Task ConnectingSendsTheCrashQueueChecksTheVersionAndMarksTheClientConnected()
    {
        await using var host = await OnlineTestHost.StartAsync();
        var queueFolder = Directory.CreateTempSubdirectory("crash-queue-").FullName;
        var report = new Sun.Shared.Model.CrashReport { Id = Guid.NewGuid(), ApplicationName = "SunWin", CrashTimeUtc = DateTime.UtcNow, Version = new Sun.Shared.Model.CrashVersion { Major = 1 }, ErrorMessage = "System.Exception: boom", OptionalInformation = [] };
        var queue = new CrashReportQueueController(new CrashReportPaths { SendQueueFolder = queueFolder },
            new CrashReportSender(host.MasterClientFactory.CreateAnonymous(), NullLogger<CrashReportSender>.Instance), NullLogger<CrashReportQueueController>.Instance);
        queue.Enqueue(report);
        var userInformation = new UserInformation();
        var applicationInformation = new ApplicationInformation { Version = new Version(1, 2, 0, 0) };
        var ui = new NoUpdateInstaller();
        var masterClient = host.MasterClientFactory.CreateAuthenticated();
        var onlineClient = new OnlineClient(
            new ClientVersionValidator(new AutoUpdate(userInformation, applicationInformation, new WindowsClientUpdateServer(host.MasterClientFactory), ui, ui, ui, NullLogger<AutoUpdate>.Instance), queue, NullLogger<ClientVersionValidator>.Instance),
            host.UserService,
            new LoginService(host.Connection, host.HttpClientFactory, NullLogger<LoginService>.Instance),
            new LogoutService(host.Connection, host.HttpClientFactory, host.TokenService, NullLogger<LogoutService>.Instance),
            new ValidateMicrophone(userInformation, new OpenMicrophoneCheckCommand(userInformation, applicationInformation, NullLogger<OpenMicrophoneCheckCommand>.Instance, NullLogger<SunWin.Logic.ViewModel.MicrophoneCheckViewModel>.Instance), NullLogger<ValidateMicrophone>.Instance),
            new StoredUserSettings(),
            host.TokenService,
            null!,
            masterClient,
            new OpenPrivacyPolicyCommand(masterClient, userInformation, NullLogger<OpenPrivacyPolicyCommand>.Instance, NullLogger<SunWin.Logic.ViewModel.PrivacyPolicyViewModel>.Instance),
            NullLogger<OnlineClient>.Instance);

        Assert.True(await onlineClient.UpdateIsConnectedToServer());

        Assert.True(onlineClient.IsConnectedToServer);
        Assert.False(onlineClient.IsLoggedIn);
        Assert.NotNull(host.State.FindCrashReport(report.Id));
        Assert.Empty(Directory.EnumerateDirectories(queueFolder));
    }
}
