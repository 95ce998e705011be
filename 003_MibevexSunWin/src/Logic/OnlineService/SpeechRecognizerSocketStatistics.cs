/*
 * An immutable snapshot of a speech recognizer socket: lifecycle timestamps, state flags, and
 * counters for enqueued, sent and received audio, text, control and heartbeat traffic. Totals such
 * as bytes sent, partial results and pending heartbeats are not stored but computed from the
 * stored counters.
 */
using System;

namespace Mibevex.SunWin.Logic.OnlineService;

/// <summary>
/// As a record with init-only properties, instances compare by value, and an updated snapshot is
/// made with a with-expression rather than by changing an existing one.
/// </summary>
public sealed record SpeechRecognizerSocketStatistics
{
    public DateTimeOffset Timestamp { get; init; }

    public DateTimeOffset CreatedAt { get; init; }

    public DateTimeOffset? ConnectedAt { get; init; }

    public DateTimeOffset? StoppedAt { get; init; }

    public SpeechRecognizerSocketState State { get; init; }

    public bool IsInputCompleted { get; init; }

    public bool IsEndOfStreamSent { get; init; }

    public long AudioBytesEnqueued { get; init; }

    public long TextBytesEnqueued { get; init; }

    public long AudioBytesSent { get; init; }

    public long TextBytesSent { get; init; }

    public long ControlBytesSent { get; init; }

    /// <summary>
    /// Sums the three sent counters, for example 1000 audio, 200 text and 50 control bytes give
    /// 1250.
    /// </summary>
    public long BytesSent => AudioBytesSent + TextBytesSent + ControlBytesSent;

    public long BytesReceived { get; init; }

    public long AudioMessagesSent { get; init; }

    public long TextMessagesSent { get; init; }

    public long QueuedMessages { get; init; }

    public long QueuedBytes { get; init; }

    public long RecognitionResultsReceived { get; init; }

    public long FinalRecognitionResultsReceived { get; init; }

    /// <summary>
    /// Partial results are counted as every result that was not final, for example 10 received with
    /// 4 final gives 6 partial.
    /// </summary>
    public long PartialRecognitionResultsReceived =>
        RecognitionResultsReceived - FinalRecognitionResultsReceived;

    public SpeechRecognizerHeartbeatStatus HeartbeatStatus { get; init; }

    public long HeartbeatsEnqueued { get; init; }

    public long HeartbeatsSent { get; init; }

    /// <summary>
    /// Counts heartbeats queued but not yet sent, for example 5 enqueued and 3 sent leaves 2
    /// pending.
    /// </summary>
    public long HeartbeatsPending => HeartbeatsEnqueued - HeartbeatsSent;

    public long HeartbeatsReceived { get; init; }

    public DateTimeOffset? LastSentAt { get; init; }

    public DateTimeOffset? LastReceivedAt { get; init; }

    public TimeSpan? InboundSilenceDuration { get; init; }

    public TimeSpan? HeartbeatTimeoutRemaining { get; init; }

    public long LogEntriesWritten { get; init; }

    public long DroppedLogEntries { get; init; }
}
