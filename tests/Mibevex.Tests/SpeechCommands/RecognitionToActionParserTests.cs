using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using WindowsInput.Native;

namespace Mibevex.Tests.SpeechCommands;

public class RecognitionToActionParserTests
{
    private readonly RecognitionToActionParser parser = new(new ActiveSpeechCommands());

    private static SpeechCommand Command(string trigger, BaseAction action, bool isolated = false, params string[] applications)
    {
        return new SpeechCommand { Triggers = [trigger], Actions = [action], IsTriggerIsolated = isolated, TriggerOnlyInApplications = [.. applications] };
    }

    [Fact]
    public void TextAroundAnEmbeddedTriggerStaysTextOnBothSidesOfTheCommandsActions()
    {
        var newLine = Command("ny linje", new ActionKeypress { Key = VirtualKeyCode.RETURN });

        var result = parser.Parse("kære Hans ny linje tak for sidst", [new SpeechCommandsCollection([newLine], "personal")]);

        Assert.Collection(result.Actions,
            action => Assert.Equal("kære Hans", Assert.IsType<ActionText>(action).Text),
            action => Assert.Equal(VirtualKeyCode.RETURN, Assert.IsType<ActionKeypress>(action).Key),
            action => Assert.Equal("tak for sidst", Assert.IsType<ActionText>(action).Text));
        Assert.Same(newLine, Assert.Single(result.SpeechCommands).Command);
    }

    [Fact]
    public void AnIsolatedCommandFiresOnlyWhenItIsTheWholeRecognition()
    {
        var stop = Command("stop diktering", new ActionExecuteCommand { Name = "StopRecognizer" }, isolated: true);
        var collections = new[] { new SpeechCommandsCollection([stop], "built-in") };

        var alone = parser.Parse("Stop diktering", collections);
        var inSentence = parser.Parse("jeg sagde stop diktering til ham", collections);

        Assert.Equal("StopRecognizer", Assert.IsType<ActionExecuteCommand>(Assert.Single(alone.Actions)).Name);
        Assert.Equal("jeg sagde stop diktering til ham", Assert.IsType<ActionText>(Assert.Single(inSentence.Actions)).Text);
        Assert.Empty(inSentence.SpeechCommands);
    }

    [Fact]
    public void AnAppScopedCommandWinsInItsApplicationOverAHigherCollectionAndIsLeftOutElsewhere()
    {
        var personal = Command("gem", new ActionText { Text = "personal" });
        var wordOnly = Command("gem", new ActionShortcut { Key = VirtualKeyCode.VK_S, Modifiers = [VirtualKeyCode.CONTROL] }, applications: "winword");
        var collections = new[]
        {
            new SpeechCommandsCollection([personal], "personal"),
            new SpeechCommandsCollection([wordOnly], "group"),
        };

        var inWord = parser.Parse("gem", collections, new ApplicationWindowInfo("WINWORD", "", "Dokument1 - Word"));
        var inNotepad = parser.Parse("gem", collections, new ApplicationWindowInfo("notepad", "", "Uden titel"));
        var noApplication = parser.Parse("gem", collections);

        Assert.Equal(VirtualKeyCode.VK_S, Assert.IsType<ActionShortcut>(Assert.Single(inWord.Actions)).Key);
        Assert.Equal("personal", Assert.IsType<ActionText>(Assert.Single(inNotepad.Actions)).Text);
        Assert.Equal("personal", Assert.IsType<ActionText>(Assert.Single(noApplication.Actions)).Text);
    }

    [Fact]
    public void ForTheClipboardAReturnBetweenTextsBecomesANewLineInOneText()
    {
        var actions = new List<BaseAction>
        {
            new ActionText { Text = "a" },
            new ActionKeypress { Key = VirtualKeyCode.RETURN },
            new ActionText { Text = "b" },
            new ActionKeypress { Key = VirtualKeyCode.RETURN },
        };

        parser.OptimizeForClipboard(actions);

        Assert.Equal("a\nb", Assert.IsType<ActionText>(actions[0]).Text);
        Assert.IsType<ActionKeypress>(actions[1]);
        Assert.Equal(2, actions.Count);
    }
}
