/*
 * Command that checks in the background whether the app can reach its server and, only if so,
 * refreshes the login state through OnlineClient. It is enabled outside offline mode, with a
 * non-blank Server setting and no check running. IsCheckingConnection is set before the work
 * starts and cleared in a finally block. Each change to it or to the connection settings raises
 * CanExecuteChanged.
 */
using System.Runtime.CompilerServices;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class CheckServerConnectionCommand : BaseCommand
{
    private readonly ConnectionSettings connectionSettings;
    private readonly UserInformation userInformation;
    private readonly OnlineClient onlineClient;
    private readonly ILogger<CheckServerConnectionCommand> logger;
    /// <summary>
    /// Backing field of IsCheckingConnection, read by CanExecute to block a second concurrent
    /// check.
    /// </summary>
    private bool _IsExecuting;
    public bool IsCheckingConnection
    {
        get => _IsExecuting;
        private set => SetField(ref _IsExecuting, value);
    }

    public CheckServerConnectionCommand(ConnectionSettings connectionSettings, UserInformation userInformation, OnlineClient onlineClient, ILogger<CheckServerConnectionCommand> logger)
    {
        this.connectionSettings = connectionSettings;
        this.userInformation = userInformation;
        this.onlineClient = onlineClient;
        this.logger = logger;
        IsCheckingConnection = false;

        // Raise CanExecuteEvent
        connectionSettings.PropertyChanged += (s, e) => { InvokeCanExecuteChangedEvent(); };
    }

    public override bool CanExecute(object parameter)
    {
        return !userInformation.OfflineMode &&
            !string.IsNullOrWhiteSpace(connectionSettings.Server) &&
            !IsCheckingConnection;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executing command: CheckServerConnectionCommand");
        IsCheckingConnection = true;
        // Raised right after the flag is set, so bound controls disable before the background task
        // starts.
        InvokeCanExecuteChangedEvent();

        // Runs on a thread-pool thread so Execute returns at once. The flag is therefore cleared
        // off the UI thread, and BaseCommand dispatches the event back to it.
        Task.Run(async () =>
        {
            try
            {
                // UpdateIsLoggedIn is called only when the connection check returns true.
                if (await onlineClient.UpdateIsConnectedToServer())
                {
                    await onlineClient.UpdateIsLoggedIn();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "CheckServerConnectionCommand failed");
            }
            finally
            {
                // An exception from the client calls is logged above; this reset always runs
                // so the command is enabled again.
                IsCheckingConnection = false;
                InvokeCanExecuteChangedEvent();
            }
        });
    }
}
