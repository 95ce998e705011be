using Mibevex.SunWin.Logic.Service;

namespace Mibevex.Tests.Online;

/// <summary>
/// PrivacyPolicyViewModel can't run here: its setters refresh the OK command through
/// RelayCommand.InvokeCanExecuteChanged, which reaches WPF's Application. These tests take the
/// calls its DownloadPrivacyPolícies and SaveResponse make, through the client 003 uses.
/// </summary>
public class PrivacyPolicyTests
{
    [Fact]
    public async Task PrivacyPolicyAnswersAreSavedAndReadBack()
    {
        await using var host = await OnlineTestHost.StartAsync();
        await host.SignInAsync("anna");
        var client = host.MasterClientFactory.CreateAuthenticated();
        Assert.False((await client.GetUserPrivacyPolicyResponsesAsync()).HasRespondedToLatestPrivacyPolicies);

        var policies = await client.GetLatestPrivacyPoliciesAsync();
        var useOfSpeechRecognitionText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(policies.UseOfSpeechRecognition!.Texts)!;
        var personalUsageText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(policies.DataForPersonalUsage!.Texts)!;
        var improveText = PrivacyPolicyHelper.TryGetPrivacyPolicy(policies.DataToImproveTheSystem!.Texts, "en-US")!;
        await client.UpdatePrivacyPolicyUserResponseAsync(policies.UseOfSpeechRecognition.Id, true, useOfSpeechRecognitionText.Id);
        await client.UpdatePrivacyPolicyUserResponseAsync(policies.DataForPersonalUsage.Id, true, personalUsageText.Id);
        await client.UpdatePrivacyPolicyUserResponseAsync(policies.DataToImproveTheSystem.Id, false, improveText.Id);

        var responses = await client.GetUserPrivacyPolicyResponsesAsync();
        Assert.True(responses.HasRespondedToLatestPrivacyPolicies);
        Assert.True(responses.DataForPersonalUsageUserResponse?.PrivacyPolicyResponse);
        Assert.False(responses.DataToImproveTheSystemUserResponse?.PrivacyPolicyResponse);
        Assert.Equal("en-US", improveText.Language);
        Assert.Equal(0, await client.CountUserSessionsAsync(null, null));
    }
}
