/*
 * Presents one tracked speech socket to observers. Its identity is copied once in the constructor.
 * ConsumeLogsAsync pumps log entries from a channel into the ILogger and a bounded in-memory
 * queue, and Refresh pulls current statistics on demand. Complete detaches the socket, keeps its
 * last statistics and log level, and formats a closing message. From then on the session only
 * reports frozen values.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

using System.Collections.Generic;
using System.Threading.Channels;
using System.Threading.Tasks;

using Mibevex.SunWin.Logic.Interface;
using Mibevex.Sun.Shared.Logic;

using Microsoft.Extensions.Logging;

public sealed class SpeechRecognizerSocketSession : BaseNotifyPropertyChanged
{
    /// <summary>
    /// Cap on retained entries; older ones are evicted first.
    /// </summary>
    public const int MaxLogEntries = 5000;

    /// <summary>
    /// Guards socket, logs, totalLogEntries and lastKnownLogLevel across the log consumer, refresh
    /// and property access.
    /// </summary>
    private readonly object sync = new();
    private readonly Queue<SpeechRecognizerSocketLogEntry> logs = [];
    private readonly ILogger logger;
    private ISpeechRecognizerSocket? socket;
    private SpeechRecognizerSocketStatistics _Statistics;
    private string? _CompletionMessage;
    private long totalLogEntries;
    private bool _IsActive = true;
    /// <summary>
    /// Remembers the socket's level so MinimumLogLevel still has an answer after Complete sets
    /// socket to null.
    /// </summary>
    private LogLevel lastKnownLogLevel;

    internal SpeechRecognizerSocketSession(
        int number, string modelName, ISpeechRecognizerSocket socket,
        ILogger logger)
    {
        // These values are copied now so they stay available after the socket is detached.
        Number = number;
        ModelName = modelName;
        Url = socket.Url;
        Options = socket.Options.Describe();
        this.socket = socket;
        this.logger = logger;
        lastKnownLogLevel = socket.MinimumLogLevel;
        _Statistics = socket.Statistics;
        CreatedAt = _Statistics.CreatedAt;
    }

    public event EventHandler? LogsChanged;

    public int Number { get; }
    public string ModelName { get; }
    public Uri Url { get; }
    public DateTimeOffset CreatedAt { get; }
    public IReadOnlyList<KeyValuePair<string, string>> Options { get; }

    public SpeechRecognizerSocketStatistics Statistics
    {
        get => _Statistics;
        private set => SetField(ref _Statistics, value);
    }

    public bool IsActive
    {
        get => _IsActive;
        private set => SetField(ref _IsActive, value);
    }

    public string? CompletionMessage
    {
        get => _CompletionMessage;
        private set => SetField(ref _CompletionMessage, value);
    }

    public LogLevel MinimumLogLevel
    {
        get
        {
            lock(sync)
            {
                return socket?.MinimumLogLevel ?? lastKnownLogLevel;
            }
        }
        set
        {
            lock(sync)
            {
                // After Complete the assignment is silently ignored and no change notification is
                // raised.
                if(socket is null)
                {
                    return;
                }

                socket.MinimumLogLevel = value;
                lastKnownLogLevel = value;
            }

            // Raised outside the lock so handlers can read session state without deadlocking on
            // sync.
            OnPropertyChanged(nameof(MinimumLogLevel));
        }
    }

    /// <summary>
    /// Counts entries evicted by the MaxLogEntries cap.
    /// </summary>
    public long DroppedLogEntries { get; private set; }

    /// <summary>
    /// Returns a copy so callers can enumerate while the consumer keeps adding. Total counts every
    /// entry ever received: after 5003 entries, Entries holds the newest 5000 and Total is 5003.
    /// </summary>
    public (IReadOnlyList<SpeechRecognizerSocketLogEntry> Entries, long Total) GetLogs()
    {
        lock(sync)
        {
            return (logs.ToArray(), totalLogEntries);
        }
    }

    public void Refresh()
    {
        SpeechRecognizerSocketStatistics? value;
        lock(sync)
        {
            // Reads under the lock but assigns outside it; after Complete socket is null and the
            // final statistics are kept.
            value = socket?.Statistics;
        }

        if(value is not null)
        {
            Statistics = value;
        }
    }

    internal async Task ConsumeLogsAsync(
        ChannelReader<SpeechRecognizerSocketLogEntry> reader)
    {
        try
        {
            // Runs until the channel is completed; each wake-up drains every entry available
            // before notifying.
            while(await reader.WaitToReadAsync().ConfigureAwait(false))
            {
                while(reader.TryRead(out var entry))
                {
                    logger.Log(entry.Level,
                               "Speech socket #{session} {eventName} " +
                               "(#{sequence}): {message}",
                               Number, entry.EventName, entry.Sequence,
                               entry.Message);
                    lock(sync)
                    {
                        logs.Enqueue(entry);
                        totalLogEntries++;
                        // Checked after each add, so the queue never holds more than
                        // MaxLogEntries; the oldest entry goes first.
                        if(logs.Count > MaxLogEntries)
                        {
                            logs.Dequeue();
                            DroppedLogEntries++;
                        }
                    }
                }

                // Raised once per drained batch, on whichever thread the read resumed on, because
                // ConfigureAwait(false) drops any captured context.
                LogsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        catch(Exception exception)
        {
            // Any exception from reading or logging ends consumption; it is logged at debug level
            // rather than rethrown.
            logger.LogDebug(exception,
                            "Speech socket #{session} log consumption stopped",
                            Number);
        }
    }

    internal void Complete(Task<SpeechRecognizerSocketCloseInfo> completion)
    {
        SpeechRecognizerSocketStatistics? value;
        lock(sync)
        {
            // Statistics and log level are captured before socket is cleared, so later reads get
            // the final values.
            value = socket?.Statistics;
            if(socket is not null)
            {
                lastKnownLogLevel = socket.MinimumLogLevel;
            }

            socket = null;
        }

        if(value is not null)
        {
            Statistics = value;
        }
        // Result is read only on RanToCompletion. A NormalClosure status with description "bye"
        // gives "Closed (NormalClosure: bye)"; a null status and empty description give "Closed
        // (no close status)". A task that is not finished yields its status name.
        CompletionMessage = completion.Status switch
                            {
                                TaskStatus.RanToCompletion =>
                                    "Closed (" +
                                    (completion.Result.Status?.ToString() ??
                                     "no close status") +
                                    (string.IsNullOrEmpty(
                                         completion.Result.Description)
                                         ? ")"
                                         : ": " +
                                           completion.Result.Description +
                                           ")"),
                                TaskStatus.Canceled => "Cancelled",
                                TaskStatus.Faulted =>
                                    "Faulted: " +
                                    completion.Exception?
                                              .GetBaseException().Message,
                                var status => status.ToString()
                            };
        // Set last, so observers seeing the session inactive already find the final statistics and
        // message.
        IsActive = false;
    }
}
