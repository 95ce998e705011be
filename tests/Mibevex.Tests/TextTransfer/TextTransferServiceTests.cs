using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextTransfer;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.TextTransfer;

public class TextTransferServiceTests
{
    public enum Field { TextAndCaret, TextOnly, Nothing }

    private static TextBoxResult Reading(Field field) => field switch
    {
        Field.TextAndCaret => new TextBoxResult { FoundResult = true, Text = "This is", Caret = 7, ProcessId = 4242 },
        Field.TextOnly => new TextBoxResult { FoundResult = true, Text = "This is", Caret = null, ProcessId = 4242 },
        _ => new TextBoxResult { FoundResult = false },
    };

    /// <summary>
    /// The target application is reached through the Text Services Framework path (Word is off),
    /// so what reaches it is observed without a clipboard or keystrokes.
    /// </summary>
    [Theory]
    [InlineData(DictationBoxBehavior.NeverShow, Field.TextAndCaret, " hello")]
    [InlineData(DictationBoxBehavior.NeverShow, Field.TextOnly, " hello")]
    [InlineData(DictationBoxBehavior.NeverShow, Field.Nothing, "Hello")]
    [InlineData(DictationBoxBehavior.UserFriendly, Field.TextAndCaret, " hello")]
    [InlineData(DictationBoxBehavior.UserFriendly, Field.TextOnly, " hello")]
    [InlineData(DictationBoxBehavior.UserFriendly, Field.Nothing, null)]
    [InlineData(DictationBoxBehavior.SafeTextFormat, Field.TextAndCaret, " hello")]
    [InlineData(DictationBoxBehavior.SafeTextFormat, Field.TextOnly, null)]
    [InlineData(DictationBoxBehavior.SafeTextFormat, Field.Nothing, null)]
    [InlineData(DictationBoxBehavior.AlwaysShow, Field.TextAndCaret, null)]
    [InlineData(DictationBoxBehavior.AlwaysShow, Field.TextOnly, null)]
    [InlineData(DictationBoxBehavior.AlwaysShow, Field.Nothing, null)]
    public void Each_behavior_sends_the_text_to_the_field_or_to_the_dictation_box(DictationBoxBehavior behavior, Field field, string? expectedInField)
    {
        // The target application is the foreground one.
        using var tsf = new FocusedTsfAgent(() => 4242);

        var settings = new StoredUserSettings { DictationBoxBehavior = behavior, TextTransferType = TextTransferType.Clipboard, EnableDedicatedWordTransfer = false };
        var dictationBox = new FakeDictationBox();
        var service = new TextTransferService(
            new FakeTextBoxReader(Reading(field)),
            new PrepareTextForInsertion(),
            dictationBox,
            new DedicatedApplicationTransfer(NullLogger<DedicatedApplicationTransfer>.Instance, settings, tsf.Host),
            settings,
            NullLoggerFactory.Instance);

        Assert.True(service.TryTransfer(new List<BaseAction> { new ActionText { Text = "hello" } }));

        if (expectedInField != null)
        {
            Assert.Equal(new[] { expectedInField }, tsf.Agent.Inserted);
            Assert.Equal("", dictationBox.Text);
        }
        else
        {
            Assert.Empty(tsf.Agent.Inserted);
            Assert.Equal("Hello", dictationBox.Text);
            Assert.Equal(5, dictationBox.Caret);
        }
    }
}
