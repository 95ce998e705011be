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
}
