using System.ComponentModel;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.TextBoxReader.Tsf;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.TextTransfer;

/// <summary>
/// The focused text field as a reader reports it.
/// </summary>
internal class FakeTextBoxReader(TextBoxResult result) : ITextBoxReader
{
    public TextBoxResult GetTextBox() => result.Copy();
}

internal class FakeDictationBox : IDictationBox
{
    public event PropertyChangedEventHandler? PropertyChanged;
    public string Text { get; set; } = "";
    public int Caret { get; set; }
    public bool IsOpen => false;
    public void TakeFocus() { }
}

internal class FakeDictationBoxWindow : IDictationBoxWindow
{
    public int Opened;
    public int Closed;
    public event EventHandler? ClosedEvent;
    event EventHandler? IDictationBoxWindow.Closed { add => ClosedEvent += value; remove => ClosedEvent -= value; }
    public bool IsOpen => Opened > Closed;
    public void Open() => Opened++;
    public void Close() => Closed++;
    public void TakeFocus() { }
    public void Dispose() { }
}

internal class FakeTextTransferService : ITextTransferService
{
    public readonly List<BaseAction> Transferred = new();
    public event PropertyChangedEventHandler? PropertyChanged;
    public DictationBoxBehavior DictationBoxBehavior { get; set; }
    public TextTransferType TextTransferType { get; set; }
    public void Transfer(IEnumerable<BaseAction> actions) => Transferred.AddRange(actions);
    public bool TryTransfer(IEnumerable<BaseAction> actions) { Transferred.AddRange(actions); return true; }
}

/// <summary>
/// The target application: a Text Services Framework agent on the host's pipe that holds the
/// focus and records the text the host inserts.
/// </summary>
internal sealed class FakeTsfAgent : IDisposable
{
    private static readonly JsonSerializerOptions json = new(JsonSerializerDefaults.Web);
    private readonly NamedPipeClientStream pipe;
    private readonly StreamWriter writer;
    public readonly List<string> Inserted = new();

    public FakeTsfAgent(string pipeName)
    {
        pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        pipe.Connect(5000);
        writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
        var reader = new StreamReader(pipe, new UTF8Encoding(false));
        Send(new TsfAgentMessage { Type = "hello", ProcessId = 4242, ProcessName = "target" });
        Send(new TsfAgentMessage { Type = "focus", Focused = true });
        // Another process: its reading doesn't wait for this process's thread pool.
        new Thread(() =>
        {
            try { Answer(reader); }
            catch (Exception ex) when (ex is IOException or ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
    }

    private void Answer(StreamReader reader)
    {
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            var request = JsonSerializer.Deserialize<TsfAgentMessage>(line, json)!;
            if (request.Type == "insert")
            {
                Thread.Sleep(AnswerDelay);
                lock (Inserted) Inserted.Add(request.Text!);
                Send(new TsfAgentMessage { Type = "inserted", Id = request.Id, Ok = true });
            }
            else if (request.Type == "read")
            {
                Send(new TsfAgentMessage { Type = "text", Id = request.Id, Ok = true, Text = "", Caret = 0 });
            }
        }
    }

    public TimeSpan AnswerDelay { get; set; }

    private void Send(TsfAgentMessage message)
    {
        lock (writer) writer.WriteLine(JsonSerializer.Serialize(message, json));
    }

    /// <summary>
    /// Waits until the host knows this agent has the focus.
    /// </summary>
    public void WaitUntilFocused(TsfAgentHost host)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (!host.Read().FoundResult)
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException("The host never saw the agent's focus");
            Thread.Sleep(10);
        }
    }

    public void Dispose() => pipe.Dispose();
}

/// <summary>
/// A host on a pipe of its own, with a fake agent that holds the focus.
/// </summary>
internal sealed class FocusedTsfAgent : IDisposable
{
    private readonly DirectoryInfo folder = Directory.CreateTempSubdirectory("mibevex-tsf-");
    public TsfAgentHost Host { get; }
    public FakeTsfAgent Agent { get; }

    public FocusedTsfAgent(Func<int> foregroundProcessId)
    {
        var files = new TsfAgentFiles(NullLogger<TsfAgentFiles>.Instance, folder.FullName, folder.FullName, "mibevex-test-" + Guid.NewGuid().ToString("N"));
        Host = new TsfAgentHost(files, NullLogger<TsfAgentHost>.Instance, foregroundProcessId);
        Agent = new FakeTsfAgent(files.PipeName);
        Agent.WaitUntilFocused(Host);
    }

    public void Dispose()
    {
        Agent.Dispose();
        Host.Dispose();
        folder.Delete(true);
    }
}
