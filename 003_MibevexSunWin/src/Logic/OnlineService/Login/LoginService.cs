using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService.Login;

/// <summary>
/// Logs the user in with the OpenID Connect authorization code flow of the MibevexSun realm: the
/// login page opens in the browser, the server sends the browser back to a listener on this
/// machine with a code, and the code is exchanged for the tokens.
/// </summary>
public class LoginService : ILoginService
{
    /// <summary>How long the browser login may take before it counts as abandoned.</summary>
    private static readonly TimeSpan LoginTimeout = TimeSpan.FromMinutes(10);

    private readonly ConnectionSettings connection;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ILogger<LoginService> logger;
    private string authorizationUrl;

    public LoginService(ConnectionSettings connection, IHttpClientFactory httpClientFactory, ILogger<LoginService> logger)
    {
        this.connection = connection;
        this.httpClientFactory = httpClientFactory;
        this.logger = logger;
    }

    public bool IsLoggingIn { get; private set; }

    /// <summary>
    /// With logoutBeforeLogin the server asks for the credentials again even if the browser still
    /// has a session.
    /// </summary>
    public async Task<LoginResult> Login(bool logoutBeforeLogin = false)
    {
        IsLoggingIn = true;
        try
        {
            string redirectUri = $"http://localhost:{GetFreeLoopbackPort()}/";
            string state = Guid.NewGuid().ToString("N");
            using var listener = new HttpListener();
            listener.Prefixes.Add(redirectUri);
            listener.Start();

            var parameters = new Dictionary<string, string>
            {
                ["client_id"] = KeycloakClient.ClientId,
                ["redirect_uri"] = redirectUri,
                ["response_type"] = "code",
                ["scope"] = "openid offline_access",
                ["state"] = state
            };
            if (logoutBeforeLogin)
            {
                parameters["prompt"] = "login";
            }
            authorizationUrl = ServerUrls.GetAuthorizationUrl(connection) + "?" + string.Join("&", parameters.Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value)}"));

            logger.LogInformation("Opens the login page in the browser");
            OpenLoginPage(authorizationUrl);

            var timeout = Task.Delay(LoginTimeout);
            while (true)
            {
                var contextTask = listener.GetContextAsync();
                if (await Task.WhenAny(contextTask, timeout) != contextTask)
                {
                    // The wait faults once the listener is disposed; observed here, it doesn't
                    // reach TaskScheduler.UnobservedTaskException.
                    _ = contextTask.ContinueWith(task => task.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    return new LoginResult { ErrorMessage = "The login in the browser was not completed in time" };
                }

                var context = await contextTask;
                var query = context.Request.QueryString;
                // Other requests of the browser, such as its icon, are not the redirect.
                if (query["code"] == null && query["error"] == null)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                    context.Response.Close();
                    continue;
                }

                await RespondToBrowser(context.Response, query["error"] == null);

                if (query["state"] != state)
                {
                    return new LoginResult { ErrorMessage = "The login answer does not belong to this login" };
                }
                if (query["error"] != null)
                {
                    return new LoginResult { ErrorMessage = query["error_description"] ?? query["error"] };
                }

                return await ExchangeCode(query["code"], redirectUri);
            }
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "The login failed");
            return new LoginResult { ErrorMessage = exception.Message };
        }
        finally
        {
            authorizationUrl = null;
            IsLoggingIn = false;
        }
    }

    /// <summary>
    /// Opens the login page of the running login again, which brings the browser to the front.
    /// </summary>
    public void Highlight()
    {
        var url = authorizationUrl;
        if (url != null)
        {
            OpenLoginPage(url);
        }
    }

    protected virtual void OpenLoginPage(string url)
    {
        OpenBrowser.OpenUrl(url);
    }

    private async Task<LoginResult> ExchangeCode(string code, string redirectUri)
    {
        var values = new List<KeyValuePair<string, string>>
        {
            new("grant_type", "authorization_code"),
            new("code", code),
            new("redirect_uri", redirectUri),
            new("client_id", KeycloakClient.ClientId),
            new("client_secret", KeycloakClient.ClientSecret)
        };

        using var response = await httpClientFactory.CreateClient().PostAsync(ServerUrls.GetTokenUrl(connection), new FormUrlEncodedContent(values));
        var content = await response.Content.ReadAsStringAsync();
        if (response.StatusCode != HttpStatusCode.OK)
        {
            return new LoginResult { ErrorMessage = $"The server refused the login ({(int)response.StatusCode}): {content}" };
        }

        var token = Newtonsoft.Json.JsonConvert.DeserializeObject<SunAuthenticationToken>(content);
        if (token == null || string.IsNullOrWhiteSpace(token.AccessToken) || string.IsNullOrWhiteSpace(token.RefreshToken) || string.IsNullOrWhiteSpace(token.TokenType))
        {
            return new LoginResult { ErrorMessage = "The server's answer holds no complete token" };
        }

        logger.LogInformation("Received the authentication token");
        return new LoginResult { Token = token };
    }

    private static async Task RespondToBrowser(HttpListenerResponse response, bool succeeded)
    {
        var page = Encoding.UTF8.GetBytes(succeeded
            ? "<html><body><p>Mibevex SUN: the login is complete, this window can be closed.</p></body></html>"
            : "<html><body><p>Mibevex SUN: the login failed, see the speechbar.</p></body></html>");
        response.ContentType = "text/html; charset=utf-8";
        response.ContentLength64 = page.Length;
        await response.OutputStream.WriteAsync(page);
        response.Close();
    }

    private static int GetFreeLoopbackPort()
    {
        var tcpListener = new TcpListener(IPAddress.Loopback, 0);
        tcpListener.Start();
        try
        {
            return ((IPEndPoint)tcpListener.LocalEndpoint).Port;
        }
        finally
        {
            tcpListener.Stop();
        }
    }
}
