/*
 * Tracks one speech socket's traffic and lifecycle so send, receive and monitoring threads can
 * update and read it concurrently. Per-kind MessageCounters record enqueue, dequeue and send
 * volumes, while scalar fields hold activity timestamps and receive totals. The socket calls
 * Connected, the send and receive hooks, EndOfStreamSent and Stopped as events happen. Snapshot
 * later combines them into a SpeechRecognizerSocketStatistics, deriving inbound silence, heartbeat
 * status and the remaining heartbeat timeout. Each field is read on its own, so one snapshot can
 * mix values from before and after a concurrent update.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

/// <summary>
/// Collects socket statistics without locks; snapshots only read immutable
/// and atomically updated state.
/// </summary>
internal sealed class SpeechRecognizerSocketCounters
{
    private readonly TimeProvider clock;
    private readonly TimeSpan heartbeatTimeout;
    private readonly DateTimeOffset createdAt;
    private readonly MessageCounters audio = new();
    private readonly MessageCounters text = new();
    private readonly MessageCounters eos = new();
    private readonly MessageCounters heartbeat = new();
    /// <summary>
    /// connectedAt, lastSentAt and lastReceivedAt hold UTC ticks, with 0 meaning not yet set;
    /// lastInbound, lastOutbound and eosSentAt hold TimeProvider timestamps used only for
    /// elapsed-time math.
    /// </summary>
    private long connectedAt;
    private long lastInbound;
    private long lastOutbound;
    private long eosSentAt;
    private long lastSentAt;
    private long lastReceivedAt;
    private long bytesReceived;
    private long recognitionResultsReceived;
    private long finalRecognitionResultsReceived;
    private long heartbeatsReceived;
    private long logEntriesWritten;
    private long droppedLogEntries;
    /// <summary>
    /// An int rather than a bool so Volatile can read and write it; set to 1 once end-of-stream has
    /// been sent.
    /// </summary>
    private int endOfStreamSent;
    /// <summary>
    /// Replaced whole by Stopped, so readers see either no stop or one complete Stop record.
    /// </summary>
    private Stop? stopped;

    public SpeechRecognizerSocketCounters(
        TimeProvider clock,
        TimeSpan heartbeatTimeout)
    {
        this.clock = clock;
        this.heartbeatTimeout = heartbeatTimeout;
        createdAt = clock.GetUtcNow();
    }

    public long LastOutbound => Interlocked.Read(ref lastOutbound);

    public long EosSentAt => Interlocked.Read(ref eosSentAt);

    public bool IsEndOfStreamSent => Volatile.Read(ref endOfStreamSent) != 0;

    /// <summary>
    /// Compares two counters read separately, so while a heartbeat send is being recorded the
    /// answer can lag by one message.
    /// </summary>
    public bool HasPendingHeartbeat
        => heartbeat.MessagesSent < heartbeat.MessagesEnqueued;

    public void Connected()
    {
        // Resetting both activity timestamps to the connect moment makes silence count from the
        // connection instead of from timestamp zero.
        var now = clock.GetTimestamp();
        Interlocked.Exchange(ref lastOutbound, now);
        Interlocked.Exchange(ref lastInbound, now);
        Interlocked.Exchange(ref connectedAt, clock.GetUtcNow().UtcTicks);
    }

    public void Enqueued(int bytes, SpeechSocketMessageKind kind)
        => Messages(kind).Enqueued(bytes);

    public void Dequeued(int bytes, SpeechSocketMessageKind kind)
        => Messages(kind).Dequeued(bytes);

    public void SentMessage(int bytes, SpeechSocketMessageKind kind)
    {
        // The monotonic value feeds LastOutbound for elapsed-time checks; the UTC ticks are only
        // for reporting LastSentAt.
        Interlocked.Exchange(ref lastOutbound, clock.GetTimestamp());
        Interlocked.Exchange(ref lastSentAt, clock.GetUtcNow().UtcTicks);
        Messages(kind).Sent(bytes);
    }

    public void EndOfStreamSent()
    {
        // The timestamp is stored before the flag, so a reader that sees IsEndOfStreamSent true
        // also finds EosSentAt filled in.
        Interlocked.Exchange(ref eosSentAt, clock.GetTimestamp());
        Volatile.Write(ref endOfStreamSent, 1);
    }

    public void Received(int bytes)
    {
        Interlocked.Exchange(ref lastInbound, clock.GetTimestamp());
        Interlocked.Exchange(ref lastReceivedAt, clock.GetUtcNow().UtcTicks);
        // Counts every inbound byte whatever the message type; results and heartbeats are counted
        // by their own hooks.
        Interlocked.Add(ref bytesReceived, bytes);
    }

    public void HeartbeatReceived()
        => Interlocked.Increment(ref heartbeatsReceived);

    public void ResultReceived(bool final)
    {
        Interlocked.Increment(ref recognitionResultsReceived);
        if(final)
        {
            Interlocked.Increment(ref finalRecognitionResultsReceived);
        }
    }

    /// <summary>
    /// Time since the last Received or Connected; unlike Snapshot, this keeps growing after
    /// Stopped.
    /// </summary>
    public TimeSpan InboundSilence
        => clock.GetElapsedTime(
            Interlocked.Read(ref lastInbound),
            clock.GetTimestamp());

    public void LogWritten()
        => Interlocked.Increment(ref logEntriesWritten);

    public void LogDropped()
        => Interlocked.Increment(ref droppedLogEntries);

    /// <summary>
    /// A later call replaces the earlier record, so the last reported stop wins.
    /// </summary>
    public void Stopped(Exception? error, bool cancelled)
        => Volatile.Write(
            ref stopped,
            new Stop(clock.GetTimestamp(), clock.GetUtcNow(),
                error, cancelled));

    public SpeechRecognizerSocketStatistics Snapshot(
        SpeechRecognizerSocketState state,
        bool inputCompleted)
    {
        Stop? stop = Volatile.Read(ref stopped);
        long inbound = Interlocked.Read(ref lastInbound);
        DateTimeOffset? lastReceived = ReadDate(ref lastReceivedAt);
        DateTimeOffset? connection = ReadDate(ref connectedAt);
        // Null before Connected; after a stop it is measured up to the stop timestamp, so the
        // reported silence freezes instead of growing.
        TimeSpan? silence = connection is null
                             ? null
                             : clock.GetElapsedTime(
                                   inbound,
                                   stop?.Timestamp ?? clock.GetTimestamp());
        long finalResults = Interlocked.Read(
            ref finalRecognitionResultsReceived);
        long results = Interlocked.Read(ref recognitionResultsReceived);
        // A running socket is NotConnected, AwaitingTraffic until the first receive, then Healthy.
        // After a stop, a heartbeat-timeout error gives TimedOut even if cancelled; any other
        // error gives Failed unless cancelled; no error or a cancellation gives Stopped.
        SpeechRecognizerHeartbeatStatus heartbeatStatus =
            stop is null
                ? connection is null
                   ? SpeechRecognizerHeartbeatStatus.NotConnected
                   : lastReceived is null
                      ? SpeechRecognizerHeartbeatStatus.AwaitingTraffic
                      : SpeechRecognizerHeartbeatStatus.Healthy
                : stop.Error is SpeechRecognizerHeartbeatTimeoutException
                  ? SpeechRecognizerHeartbeatStatus.TimedOut
                  : stop.Error is not null && !stop.Cancelled
                    ? SpeechRecognizerHeartbeatStatus.Failed
                    : SpeechRecognizerHeartbeatStatus.Stopped;
        return new SpeechRecognizerSocketStatistics
               {
                   Timestamp = clock.GetUtcNow(),
                   CreatedAt = createdAt,
                   ConnectedAt = connection,
                   StoppedAt = stop?.UtcTime,
                   State = state,
                   IsInputCompleted = inputCompleted,
                   IsEndOfStreamSent = IsEndOfStreamSent,
                   AudioBytesEnqueued = audio.BytesEnqueued,
                   TextBytesEnqueued = text.BytesEnqueued,
                   AudioBytesSent = audio.BytesSent,
                   TextBytesSent = text.BytesSent,
                   ControlBytesSent = eos.BytesSent + heartbeat.BytesSent,
                   BytesReceived = Interlocked.Read(ref bytesReceived),
                   AudioMessagesSent = audio.MessagesSent,
                   TextMessagesSent = text.MessagesSent,
                   QueuedMessages = audio.QueuedMessages
                                    + text.QueuedMessages
                                    + eos.QueuedMessages
                                    + heartbeat.QueuedMessages,
                   QueuedBytes = audio.QueuedBytes + text.QueuedBytes
                                 + eos.QueuedBytes + heartbeat.QueuedBytes,
                   RecognitionResultsReceived = results,
                   FinalRecognitionResultsReceived = finalResults,
                   HeartbeatStatus = heartbeatStatus,
                   HeartbeatsSent = heartbeat.MessagesSent,
                   HeartbeatsEnqueued = heartbeat.MessagesEnqueued,
                   HeartbeatsReceived = Interlocked.Read(ref heartbeatsReceived),
                   LastSentAt = ReadDate(ref lastSentAt),
                   LastReceivedAt = lastReceived,
                   InboundSilenceDuration = silence,
                   HeartbeatTimeoutRemaining =
                       state < SpeechRecognizerSocketState.Closing
                       && silence is TimeSpan current
                           ? TimeSpan.FromTicks(
                                Math.Max(0, (heartbeatTimeout - current).Ticks))
                           : null,
                   LogEntriesWritten = Interlocked.Read(ref logEntriesWritten),
                   DroppedLogEntries = Interlocked.Read(ref droppedLogEntries)
               };
    }

    private static DateTimeOffset? ReadDate(ref long ticks)
        => Date(Interlocked.Read(ref ticks));

    /// <summary>
    /// UTC ticks of 0 mark an unset time and become null.
    /// </summary>
    private static DateTimeOffset? Date(long ticks)
        => ticks == 0
            ? null
            : new DateTimeOffset(ticks, TimeSpan.Zero);

    /// <summary>
    /// Only the four payload kinds are counted; any other value throws, so callers must not report
    /// other kinds.
    /// </summary>
    private MessageCounters Messages(SpeechSocketMessageKind kind)
        => kind switch
           {
               SpeechSocketMessageKind.Audio => audio,
               SpeechSocketMessageKind.Text => text,
               SpeechSocketMessageKind.Eos => eos,
               SpeechSocketMessageKind.Heartbeat => heartbeat,
               _ => throw new ArgumentOutOfRangeException(
                        nameof(kind), kind, "Expected a payload message kind.")
           };

    /// <summary>
    /// The enqueued and sent totals only grow, while QueuedMessages and QueuedBytes are gauges that
    /// Enqueued raises and Dequeued lowers; they return to zero only when each Enqueued is matched
    /// by a Dequeued with the same byte count. Sent is recorded independently of both.
    /// </summary>
    private sealed class MessageCounters
    {
        private long messagesEnqueued;
        private long bytesEnqueued;
        private long messagesSent;
        private long bytesSent;
        private long queuedMessages;
        private long queuedBytes;

        public long MessagesEnqueued => Interlocked.Read(ref messagesEnqueued);
        public long BytesEnqueued => Interlocked.Read(ref bytesEnqueued);
        public long MessagesSent => Interlocked.Read(ref messagesSent);
        public long BytesSent => Interlocked.Read(ref bytesSent);
        public long QueuedMessages => Interlocked.Read(ref queuedMessages);
        public long QueuedBytes => Interlocked.Read(ref queuedBytes);

        public void Enqueued(int bytes)
        {
            Interlocked.Increment(ref messagesEnqueued);
            Interlocked.Add(ref bytesEnqueued, bytes);
            Interlocked.Increment(ref queuedMessages);
            Interlocked.Add(ref queuedBytes, bytes);
        }

        public void Dequeued(int bytes)
        {
            Interlocked.Decrement(ref queuedMessages);
            Interlocked.Add(ref queuedBytes, -bytes);
        }

        public void Sent(int bytes)
        {
            Interlocked.Add(ref bytesSent, bytes);
            Interlocked.Increment(ref messagesSent);
        }
    }

    /// <summary>
    /// Timestamp is monotonic for elapsed-time math; UtcTime is the wall-clock stop time reported
    /// as StoppedAt.
    /// </summary>
    private sealed record Stop(long Timestamp, DateTimeOffset UtcTime,
        Exception? Error, bool Cancelled);
}
