/*
 * Watches the shared connection settings and, on any of their property changes, logs the new
 * server and secure-connection flag, then disconnects the online client on a background task.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.OnlineService;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Objects of this class contains no state
/// </summary>
public class DisconnectOnConnectionSettingsChange
{
    private readonly ConnectionSettings connectionSettings;
    private readonly OnlineClient informationClient;
    private readonly ILogger<DisconnectOnConnectionSettingsChange> logger;

    public DisconnectOnConnectionSettingsChange(ConnectionSettings connectionSettings,
        OnlineClient InformationClient, ILogger<DisconnectOnConnectionSettingsChange> logger)
    {
        this.connectionSettings = connectionSettings;
        informationClient = InformationClient;
        this.logger = logger;

        connectionSettings.PropertyChanged += ConnectionSettings_PropertyChanged;
    }

    private void ConnectionSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        logger.LogInformation($"The connection settings have changed to server: {connectionSettings.Server}, " +
            $"use secure connection: {connectionSettings.UseSecureConnection}. Will disconnect from previous server.");

        // Every property change triggers a disconnect, because e.PropertyName is never checked.
        // The disconnect runs on the thread pool so the code raising the event is not blocked, and
        // the returned task is discarded.
        _ = Task.Run(informationClient.DisconnectFromServer);
    }
}
