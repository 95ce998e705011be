namespace Mibevex.Sun.TextBoxReader.Tsf;

/// <summary>
/// Reads the focused document through the Text Services Framework agent loaded in its
/// application.
/// </summary>
public class TsfTextReader : ITextBoxReader
{
    private readonly TsfAgentHost agentHost;

    public TsfTextReader(TsfAgentHost agentHost)
    {
        this.agentHost = agentHost;
    }

    public TextBoxResult GetTextBox()
    {
        return agentHost.Read();
    }
}
