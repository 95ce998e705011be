using Mibevex.Sun.TextBoxReader.Tsf;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.TextTransfer;

public class TsfAgentHostTests
{
    [Fact]
    public void An_agent_whose_application_left_the_foreground_gets_no_text()
    {
        var folder = Directory.CreateTempSubdirectory("mibevex-tsf-");
        try
        {
            var foregroundProcessId = 4242;
            var files = new TsfAgentFiles(NullLogger<TsfAgentFiles>.Instance, folder.FullName, folder.FullName, "mibevex-test-" + Guid.NewGuid().ToString("N"));
            using var host = new TsfAgentHost(files, NullLogger<TsfAgentHost>.Instance, () => foregroundProcessId);
            using var agent = new FakeTsfAgent(files.PipeName);
            agent.WaitUntilFocused(host);

            // Another application, without an agent, came to the foreground.
            foregroundProcessId = 7;
            Assert.False(host.TryInsert("hello"));
            Assert.False(host.Read().FoundResult);

            foregroundProcessId = 4242;
            Assert.True(host.TryInsert("hello"));
            Assert.Equal(new[] { "hello" }, agent.Inserted);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void Text_the_agent_received_counts_as_inserted_when_its_answer_is_late()
    {
        var folder = Directory.CreateTempSubdirectory("mibevex-tsf-");
        try
        {
            var files = new TsfAgentFiles(NullLogger<TsfAgentFiles>.Instance, folder.FullName, folder.FullName, "mibevex-test-" + Guid.NewGuid().ToString("N"));
            using var host = new TsfAgentHost(files, NullLogger<TsfAgentHost>.Instance, () => 4242);
            using var agent = new FakeTsfAgent(files.PipeName);
            agent.WaitUntilFocused(host);
            host.AnswerTimeout = TimeSpan.FromMilliseconds(20);
            agent.AnswerDelay = TimeSpan.FromMilliseconds(200);

            // True, so the caller doesn't insert it a second time by the clipboard.
            Assert.True(host.TryInsert("hello"));
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
