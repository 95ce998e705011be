using Mibevex.StandInServer;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Mibevex.Tests.Online;

/// <summary>
/// The stand-in server on a free loopback port and 003's online services pointed at it, wired as
/// the client's service container wires them (named master clients, one token service).
/// </summary>
internal sealed class OnlineTestHost : IAsyncDisposable
{
    public required WebApplication Server { get; init; }
    public required ServiceProvider Services { get; init; }
    public required ConnectionSettings Connection { get; init; }
    public required ManualAuthenticationTokenService TokenService { get; init; }
    public required IMasterClientFactory MasterClientFactory { get; init; }
    public required UserService UserService { get; init; }

    public StandInState State => Server.GetStandInState();
    public IHttpClientFactory HttpClientFactory => Services.GetRequiredService<IHttpClientFactory>();

    public static async Task<OnlineTestHost> StartAsync(StandInOptions? options = null)
    {
        var server = await StandInServer.StandInServer.StartAsync(options: options);
        var baseAddress = server.GetBaseAddress();
        var connection = new ConnectionSettings { Server = $"{baseAddress.Host}:{baseAddress.Port}", UseSecureConnection = false };

        var services = new ServiceCollection();
        services.AddHttpClient();
        foreach (var name in new[] { IMasterClientFactory.AuthenticatedClientName, IMasterClientFactory.AnonymousClientName })
        {
            services.AddHttpClient(name, client => client.BaseAddress = new Uri(connection.GetHttpUrl("") + "/"));
        }
        services.AddHttpClient(IMasterClientFactory.TokenValidationClientName, client => client.BaseAddress = new Uri(connection.GetHttpUrl("") + "/"))
            .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler { AllowAutoRedirect = false });
        var provider = services.BuildServiceProvider();

        var tokenService = new ManualAuthenticationTokenService();
        var factory = new MasterClientFactory(provider.GetRequiredService<IHttpClientFactory>(), tokenService);
        return new OnlineTestHost
        {
            Server = server,
            Services = provider,
            Connection = connection,
            TokenService = tokenService,
            MasterClientFactory = factory,
            UserService = new UserService(connection, provider.GetRequiredService<IHttpClientFactory>(), factory.CreateAuthenticated(), factory)
        };
    }

    /// <summary>Signs the user in with the password grant and hands the token to the client as OnlineClient does.</summary>
    public async Task<SunAuthenticationToken> SignInAsync(string userName, string password = "secret")
    {
        var response = await HttpClientFactory.CreateClient().PostAsync(ServerUrls.GetTokenUrl(Connection), new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password",
            ["client_id"] = "<client-id>",
            ["client_secret"] = "<client-secret>",
            ["username"] = userName,
            ["password"] = password
        }));
        response.EnsureSuccessStatusCode();
        var token = Newtonsoft.Json.JsonConvert.DeserializeObject<SunAuthenticationToken>(await response.Content.ReadAsStringAsync())!;
        TokenService.Token = token;
        TokenService.IsEnabled = true;
        return token;
    }

    public async ValueTask DisposeAsync()
    {
        await Services.DisposeAsync();
        await Server.DisposeAsync();
    }
}
