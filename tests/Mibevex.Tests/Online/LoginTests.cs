using System.Net;
using Mibevex.StandInServer;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.OnlineService.Login;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Online;

public class LoginTests
{
    /// <summary>
    /// LoginService with the browser replaced by a user who types a wrong password first, then
    /// the right one, into the server's sign-in form.
    /// </summary>
    private sealed class BrowserUser(ConnectionSettings connection, IHttpClientFactory httpClientFactory, string userName, string[] passwords)
        : LoginService(connection, httpClientFactory, NullLogger<LoginService>.Instance)
    {
        public List<HttpStatusCode> FormAnswers { get; } = [];
        public Task? Browsing { get; private set; }

        protected override void OpenLoginPage(string url)
        {
            Browsing = Task.Run(async () =>
            {
                var page = new Uri(url);
                var query = QueryHelpers.ParseQuery(page.Query);
                using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
                foreach (var password in passwords)
                {
                    var form = query.ToDictionary(x => x.Key, x => x.Value.ToString());
                    form["username"] = userName;
                    form["password"] = password;
                    using var answer = await browser.PostAsync(page.GetLeftPart(UriPartial.Path), new FormUrlEncodedContent(form));
                    FormAnswers.Add(answer.StatusCode);
                    if (answer.StatusCode == HttpStatusCode.Redirect)
                    {
                        // The browser follows the server back to the client's listener.
                        (await browser.GetAsync(answer.Headers.Location)).Dispose();
                        return;
                    }
                }
            });
        }
    }

    [Fact]
    public async Task LoginRefusesABadPasswordThenLogsInAndLogoutEndsTheSession()
    {
        await using var host = await OnlineTestHost.StartAsync(new StandInOptions { Users = new() { ["anna"] = "secret" } });
        await host.UserService.ValidateServerConnection();
        var login = new BrowserUser(host.Connection, host.HttpClientFactory, "anna", ["wrong", "secret"]);

        var result = await login.Login();
        await login.Browsing!;

        Assert.Equal([HttpStatusCode.Unauthorized, HttpStatusCode.Redirect], login.FormAnswers);
        Assert.True(result.IsLoggedIn, result.ErrorMessage);
        Assert.False(login.IsLoggingIn);
        Assert.Equal((true, "anna"), await host.UserService.GetUserName(result.Token));

        host.TokenService.Token = result.Token;
        host.TokenService.IsEnabled = true;
        await new LogoutService(host.Connection, host.HttpClientFactory, host.TokenService, NullLogger<LogoutService>.Instance).Logout();

        Assert.False((await host.UserService.GetUserName(result.Token)).Succeeded);
        Assert.False((await host.UserService.RefreshAuthenticationToken(result.Token.RefreshToken)).Success);
    }

    [Fact]
    public async Task ARejectedAccessTokenIsRefreshedWithItsRefreshToken()
    {
        await using var host = await OnlineTestHost.StartAsync(new StandInOptions { AccessTokenLifetime = TimeSpan.FromMilliseconds(1) });
        var token = await host.SignInAsync("anna");
        await Task.Delay(20);
        Assert.False((await host.UserService.GetUserName(token)).Succeeded);

        var refreshed = await host.UserService.RefreshAuthenticationToken(token.RefreshToken);

        Assert.True(refreshed.Success);
        Assert.NotEqual(token.AccessToken, refreshed.Token.AccessToken);
    }
}
