using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService.Login;

/// <summary>
/// Ends the user's session at the MibevexSun realm, which revokes the refresh token and the access
/// tokens issued with it. A failure throws, so the caller keeps the user logged in.
/// </summary>
public class LogoutService : ILogoutService
{
    private readonly ConnectionSettings connection;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ManualAuthenticationTokenService tokenService;
    private readonly ILogger<LogoutService> logger;

    public LogoutService(ConnectionSettings connection, IHttpClientFactory httpClientFactory, ManualAuthenticationTokenService tokenService, ILogger<LogoutService> logger)
    {
        this.connection = connection;
        this.httpClientFactory = httpClientFactory;
        this.tokenService = tokenService;
        this.logger = logger;
    }

    public async Task Logout()
    {
        var refreshToken = tokenService.Token?.RefreshToken;
        if (string.IsNullOrWhiteSpace(refreshToken))
        {
            logger.LogInformation("No session to log out of");
            return;
        }

        var values = new List<KeyValuePair<string, string>>
        {
            new("client_id", KeycloakClient.ClientId),
            new("client_secret", KeycloakClient.ClientSecret),
            new("refresh_token", refreshToken)
        };

        logger.LogInformation("Logs out of the server");
        using var response = await httpClientFactory.CreateClient().PostAsync(ServerUrls.GetKeycloakLogoutUrl(connection), new FormUrlEncodedContent(values));
        response.EnsureSuccessStatusCode();
    }
}
