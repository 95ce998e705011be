using System.Windows.Input;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Model;

namespace Mibevex.Tests.SpeechCommands;

public class ActiveSpeechCommandsTests
{
    private static SpeechCommand Command(string text, params string[] triggers)
    {
        return new SpeechCommand { Name = text, Triggers = [.. triggers], Actions = [new ActionText { Text = text }] };
    }

    [Fact]
    public void SetsMergeInPriorityOrderAndATriggerStaysWithTheFirstSetThatHasIt()
    {
        var model = Guid.NewGuid();
        var otherModel = Guid.NewGuid();
        var active = new ActiveSpeechCommands();
        active.InitializeBuiltInCommands(new Dictionary<string, ICommand>(), [Command("built-in", "hej", "goddag")], []);

        active.SetDictionSpeechCommands(
            [new UserGlobalSpeechCommandsWithInfo([Command("personal", "hej")], new UserGlobalSpeechCommands())],
            [
                new UserRecognizerTypeSpecificSpeechCommandsWithInfo([Command("personal model", "hej", "farvel")], new UserRecognizerTypeSpecificSpeechCommands { RecognizerTypeId = model }),
                new UserRecognizerTypeSpecificSpeechCommandsWithInfo([Command("personal other model", "godnat")], new UserRecognizerTypeSpecificSpeechCommands { RecognizerTypeId = otherModel }),
            ],
            [new GroupSpeechCommandsWithInfo([Command("group", "farvel"), Command("group", "godmorgen")], new GroupSpeechCommands { RecognizerTypeId = null })],
            [new RecognizerTypeSpeechCommandsWithInfo([Command("model", "godmorgen", "velkommen")], new RecognizerTypeSpeechCommands { RecognizerTypeId = model })]);

        var collections = active.GetSpeechCommands(model).ToList();

        var triggers = collections.Select(c => c.SpeechCommands.SelectMany(s => s.Triggers).ToList()).ToList();
        Assert.Equal(5, collections.Count);
        Assert.Equal(["hej"], triggers[0]);
        Assert.Equal(["farvel"], triggers[1]);
        Assert.Equal(["godmorgen"], triggers[2]);
        Assert.Equal(["velkommen"], triggers[3]);
        Assert.Equal(["goddag"], triggers[4]);
        Assert.Equal("personal model", Assert.IsType<ActionText>(Assert.Single(Assert.Single(collections[1].SpeechCommands).Actions)).Text);
    }
}
