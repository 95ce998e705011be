namespace Mibevex.Sun.TextBoxReader.Tsf;

/// <summary>
/// One line of the pipe protocol between TsfAgentHost and the agents, as JSON.
/// Agent to host: "hello" (ProcessId, ProcessName, Window), "focus" (Focused, Window), and the
/// answers "inserted" and "text" (Id, Ok, Text, Caret). Host to agent: "insert" (Id, Text) and
/// "read" (Id).
/// </summary>
public class TsfAgentMessage
{
    public string Type { get; set; } = "";
    public int Id { get; set; }
    public bool Ok { get; set; }
    public bool Focused { get; set; }
    public string? Text { get; set; }
    public int? Caret { get; set; }
    public int ProcessId { get; set; }
    public string? ProcessName { get; set; }
    public long Window { get; set; }
}
