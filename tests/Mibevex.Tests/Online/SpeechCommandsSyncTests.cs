using Mibevex.Sun.Shared.SpeechCommands;
using System.Windows.Input;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Newtonsoft.Json;

namespace Mibevex.Tests.Online;

public class SpeechCommandsSyncTests
{
    [Fact]
    public async Task SpeechCommandsAreSavedAndReloadedThroughUserService()
    {
        await using var host = await OnlineTestHost.StartAsync();
        await host.SignInAsync("anna");
        string Serialize(string name, string text) => JsonConvert.SerializeObject(new SpeechCommandFileContainer(
            [new SpeechCommand { Name = name, Triggers = [name], Actions = [new ActionText { Text = text }] }]), Formatting.None);

        // Guid.Empty is the client's placeholder for a collection the server hasn't seen yet.
        var id = await host.UserService.SaveClientApplicationSpeechCommands(Guid.Empty, Serialize("hilsen", "Med venlig hilsen"), CancellationToken.None);
        Assert.Equal(id, await host.UserService.SaveClientApplicationSpeechCommands(id, Serialize("hilsen", "Venlig hilsen"), CancellationToken.None));
        var reloaded = await host.UserService.GetClientApplicationSpeechCommands();

        var saved = Assert.Single(reloaded.UserGlobalSpeechCommands);
        Assert.Equal(id, saved.PostProcessId);
        Assert.True(saved.HasWriteAccess);
        var command = Assert.Single(JsonConvert.DeserializeObject<SpeechCommandFileContainer>(saved.SpeechCommands, new SpeechCommandActionJsonConverter(new Dictionary<string, ICommand>()))!.SpeechCommands);
        Assert.Equal("Venlig hilsen", Assert.IsType<ActionText>(Assert.Single(command.Actions)).Text);
        Assert.NotNull(reloaded.GroupSpeechCommands);
        Assert.NotNull(reloaded.RecognizerTypeSpeechCommands);
        Assert.NotNull(reloaded.UserRecognizerTypeSpecificSpeechCommands);
    }
}
