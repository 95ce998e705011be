using Mibevex.Sun.Shared.SpeechCommands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mibevex.Tests.Shared;

public class SpeechCommandFileTests
{
    [Fact]
    public void ContainerIsWrittenAndReadWithEveryActionTypeAndNoDelegate()
    {
        var actions = new List<BaseAction>
        {
            new ActionText { Text = "hej" },
            new ActionRun(),
            new ActionWait(),
            new ActionMouseMove(),
            new ActionMousepress(),
            new ActionMouseScroll(),
            new ActionRecognition(),
            new ActionExecuteCommand { Name = "StopRecognizer", Execute = () => { } },
        };
        var command = new SpeechCommand { Triggers = ["gør det"], Actions = actions, TriggerOnlyInApplications = ["word.exe"] };

        string json = JsonConvert.SerializeObject(new SpeechCommandFileContainer([command]));

        var written = JObject.Parse(json)["SpeechCommands"]![0]!;
        Assert.Equal(actions.Select(a => (int)a.Type), written["Actions"]!.Select(a => (int)a["Type"]!));
        Assert.DoesNotContain("Execute\"", json);
        var read = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(json)!;
        var readCommand = Assert.Single(read.SpeechCommands);
        Assert.Equal(["gør det"], readCommand.Triggers);
        Assert.Equal(["word.exe"], readCommand.TriggerOnlyInApplications);
        Assert.Equal(actions.Count, readCommand.Actions.Count);
    }

    [Theory]
    [InlineData("WinWord.exe", true)]
    [InlineData("word.exe", false)]
    [InlineData("WINWORD", true)]
    [InlineData("Rapport", true)]
    [InlineData("excel.exe", false)]
    [InlineData("  ", false)]
    public void CommandIsChosenByForegroundApplication(string filter, bool matches)
    {
        var window = new ApplicationWindowInfo("winword", "", "Rapport.docx - Word");
        var command = new SpeechCommand { Triggers = ["x"], TriggerOnlyInApplications = [filter] };

        Assert.Equal(matches, command.MatchesTriggerOnlyInApplications(window));
        Assert.False(command.MatchesTriggerOnlyInApplications(null));
    }
}
