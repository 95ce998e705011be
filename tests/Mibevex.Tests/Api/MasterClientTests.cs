using Mibevex.Master.ApiClient;
using Mibevex.StandInServer;
using Mibevex.Sun.Shared.Logic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Api;

public class MasterClientTests
{
    [Fact]
    public async Task MasterClientReachesTheServerThroughStatusTokenAndRecognizerList()
    {
        await using var server = await StandInServer.StandInServer.StartAsync();
        var baseAddress = server.GetBaseAddress();
        using var services = new ServiceCollection().AddHttpClient().BuildServiceProvider();
        var tokenService = new AuthenticationTokenService(services.GetRequiredService<IHttpClientFactory>(), new AuthenticationTokenServiceConfiguration
        {
            Enable = true,
            RealmUrl = new Uri(baseAddress, "auth/realms/MibevexSun").ToString(),
            ClientId = "<client-id>",
            ClientSecret = "<client-secret>",
            User = "anna",
            Password = "secret"
        }, NullLogger<AuthenticationTokenService>.Instance);
        using var httpClient = new HttpClient { BaseAddress = baseAddress };

        var anonymous = new MasterClient(null, httpClient);
        Assert.False(string.IsNullOrEmpty(await anonymous.StatusAsync()));
        var refused = await Assert.ThrowsAsync<ApiException>(() => anonymous.RecognizersAsync());
        Assert.Equal(401, refused.StatusCode);

        var authenticated = new MasterClient(tokenService, httpClient);
        var recognizers = await authenticated.RecognizersAsync();

        Assert.Equal("anna", await authenticated.GetUserNameGETAsync());
        Assert.NotEmpty(recognizers);
        Assert.All(recognizers, recognizer =>
        {
            Assert.NotEqual(Guid.Empty, recognizer.Id);
            Assert.False(string.IsNullOrEmpty(recognizer.Language));
            Assert.True(recognizer.NumberOfAvailableWorkers > 0);
        });
    }
}
