using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader.Tsf;

/// <summary>
/// Listens on the agents' pipe. Each application that has loaded the Text Services Framework agent
/// holds one connection and reports when one of its documents gains or loses the focus; text is
/// inserted into, and read from, the document that reported the focus last.
/// </summary>
public sealed class TsfAgentHost : IDisposable
{
    private static readonly JsonSerializerOptions jsonOptions = new(JsonSerializerDefaults.Web);

    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int processId);

    private readonly ILogger<TsfAgentHost> logger;
    private readonly string pipeName;
    private readonly Func<int> foregroundProcessId;
    private readonly CancellationTokenSource stop = new();
    private readonly object focusLock = new();
    private AgentConnection? focusedAgent;
    private int nextId;

    /// <summary>
    /// How long an agent has to answer before the host gives up on it.
    /// </summary>
    public TimeSpan AnswerTimeout { get; set; } = TimeSpan.FromMilliseconds(500);

    /// <param name="foregroundProcessId">Gives the process of the foreground window; by default
    /// Windows is asked.</param>
    public TsfAgentHost(TsfAgentFiles files, ILogger<TsfAgentHost> logger, Func<int>? foregroundProcessId = null)
    {
        this.logger = logger;
        pipeName = files.PipeName;
        this.foregroundProcessId = foregroundProcessId ?? GetForegroundProcessId;
        Task.Run(AcceptAgents);
    }

    /// <summary>
    /// Inserts the text at the caret of the focused document. False when no agent has the focus, the
    /// text could not be sent to it or the agent refused it; an agent that received the text but
    /// answers late counts as done.
    /// </summary>
    public bool TryInsert(string text)
    {
        var answer = Ask(new TsfAgentMessage { Type = "insert", Text = text });
        return answer is { Ok: true };
    }

    /// <summary>
    /// Reads the focused document's text and caret through its agent.
    /// </summary>
    public TextBoxResult Read()
    {
        AgentConnection? agent;
        lock (focusLock)
        {
            agent = focusedAgent;
        }
        var answer = Ask(new TsfAgentMessage { Type = "read" });
        if (agent == null || answer is not { Ok: true } || answer.Text == null)
        {
            return new TextBoxResult { FoundResult = false, Log = agent == null ? "No Text Services Framework agent has the focus" : "The Text Services Framework agent did not answer" };
        }
        return new TextBoxResult
        {
            FoundResult = true,
            Text = answer.Text,
            Caret = answer.Caret,
            ProcessId = agent.ProcessId,
            ProcessName = agent.ProcessName,
            NativeWindowHandle = (nint)agent.Window,
            Log = "Read through the Text Services Framework agent"
        };
    }

    /// <summary>
    /// Only an agent in the foreground application is asked: an application that lost the focus
    /// to one without an agent may not have said so.
    /// </summary>
    private TsfAgentMessage? Ask(TsfAgentMessage request)
    {
        AgentConnection? agent;
        lock (focusLock)
        {
            agent = focusedAgent;
        }
        if (agent == null || agent.ProcessId != foregroundProcessId())
        {
            return null;
        }
        request.Id = Interlocked.Increment(ref nextId);
        try
        {
            return agent.Ask(request, AnswerTimeout);
        }
        catch (TimeoutException ex) when (request.Type == "insert")
        {
            // The agent has the text: inserting it again by another route would type it twice.
            logger.LogInformation(ex, "The Text Services Framework agent received the text but answered late");
            return new TsfAgentMessage { Id = request.Id, Ok = true };
        }
        catch (Exception ex)
        {
            logger.LogInformation(ex, "The Text Services Framework agent did not answer '{Type}'", request.Type);
            return null;
        }
    }

    private static int GetForegroundProcessId()
    {
        GetWindowThreadProcessId(GetForegroundWindow(), out var processId);
        return processId;
    }

    private async Task AcceptAgents()
    {
        while (!stop.IsCancellationRequested)
        {
            NamedPipeServerStream? pipe = null;
            try
            {
                pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await pipe.WaitForConnectionAsync(stop.Token);
                var agent = new AgentConnection(pipe);
                // Each agent is read on its own thread, so an answer that Ask waits for doesn't wait
                // for the thread pool.
                new Thread(() => ReadAgent(agent)) { IsBackground = true, Name = "TSF agent" }.Start();
            }
            catch (OperationCanceledException)
            {
                pipe?.Dispose();
                return;
            }
            catch (Exception ex)
            {
                pipe?.Dispose();
                logger.LogWarning(ex, "The Text Services Framework agent pipe failed");
                try
                {
                    await Task.Delay(1000, stop.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
    }

    private void ReadAgent(AgentConnection agent)
    {
        using var stopping = stop.Token.Register(agent.Dispose);
        try
        {
            while (!stop.IsCancellationRequested)
            {
                var line = agent.Reader.ReadLine();
                if (line == null)
                {
                    break;
                }
                var message = JsonSerializer.Deserialize<TsfAgentMessage>(line, jsonOptions);
                if (message == null)
                {
                    continue;
                }
                switch (message.Type)
                {
                    case "hello":
                        agent.ProcessId = message.ProcessId;
                        agent.ProcessName = message.ProcessName;
                        agent.Window = message.Window;
                        break;
                    case "focus":
                        lock (focusLock)
                        {
                            if (message.Focused)
                            {
                                agent.Window = message.Window != 0 ? message.Window : agent.Window;
                                focusedAgent = agent;
                            }
                            else if (focusedAgent == agent)
                            {
                                focusedAgent = null;
                            }
                        }
                        break;
                    default:
                        agent.Answer(message);
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogInformation(ex, "A Text Services Framework agent disconnected");
        }
        finally
        {
            lock (focusLock)
            {
                if (focusedAgent == agent)
                {
                    focusedAgent = null;
                }
            }
            agent.Dispose();
        }
    }

    public void Dispose()
    {
        stop.Cancel();
    }

    private sealed class AgentConnection : IDisposable
    {
        private readonly NamedPipeServerStream pipe;
        private readonly StreamWriter writer;
        private readonly object writeLock = new();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<TsfAgentMessage>> pending = new();

        public AgentConnection(NamedPipeServerStream pipe)
        {
            this.pipe = pipe;
            Reader = new StreamReader(pipe, new UTF8Encoding(false));
            writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
        }

        public StreamReader Reader { get; }
        public int ProcessId { get; set; }
        public string? ProcessName { get; set; }
        public long Window { get; set; }

        public TsfAgentMessage Ask(TsfAgentMessage request, TimeSpan timeout)
        {
            var answer = new TaskCompletionSource<TsfAgentMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[request.Id] = answer;
            try
            {
                lock (writeLock)
                {
                    writer.WriteLine(JsonSerializer.Serialize(request, jsonOptions));
                }
                if (!answer.Task.Wait(timeout))
                {
                    throw new TimeoutException($"No answer within {timeout.TotalMilliseconds} ms");
                }
                return answer.Task.Result;
            }
            finally
            {
                pending.TryRemove(request.Id, out _);
            }
        }

        public void Answer(TsfAgentMessage message)
        {
            if (pending.TryGetValue(message.Id, out var answer))
            {
                answer.TrySetResult(message);
            }
        }

        public void Dispose()
        {
            foreach (var answer in pending.Values)
            {
                answer.TrySetCanceled();
            }
            pipe.Dispose();
        }
    }
}
