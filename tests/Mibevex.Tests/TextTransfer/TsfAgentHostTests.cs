using Mibevex.Sun.TextBoxReader.Tsf;

namespace Mibevex.Tests.TextTransfer;

public class TsfAgentHostTests
{
    [Fact]
    public void An_agent_whose_application_left_the_foreground_gets_no_text()
    {
        var foregroundProcessId = 4242;
        using var tsf = new FocusedTsfAgent(() => foregroundProcessId);

        // Another application, without an agent, came to the foreground.
        foregroundProcessId = 7;
        Assert.False(tsf.Host.TryInsert("hello"));
        Assert.False(tsf.Host.Read().FoundResult);

        foregroundProcessId = 4242;
        Assert.True(tsf.Host.TryInsert("hello"));
        Assert.Equal(new[] { "hello" }, tsf.Agent.Inserted);
    }

    [Fact]
    public void Text_the_agent_received_counts_as_inserted_when_its_answer_is_late()
    {
        using var tsf = new FocusedTsfAgent(() => 4242);
        tsf.Host.AnswerTimeout = TimeSpan.FromMilliseconds(20);
        tsf.Agent.AnswerDelay = TimeSpan.FromMilliseconds(200);

        // True, so the caller doesn't insert it a second time by the clipboard.
        Assert.True(tsf.Host.TryInsert("hello"));
    }
}
