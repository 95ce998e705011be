/*
 * Timeout exception carrying the span after which neither a message nor a heartbeat came from the
 * speech recognizer.
 */
using System;

namespace Mibevex.SunWin.Logic.OnlineService;

public sealed class SpeechRecognizerHeartbeatTimeoutException : TimeoutException
{
    public SpeechRecognizerHeartbeatTimeoutException(TimeSpan timeout)
        : base($"Speech recognizer heartbeat timeout: no message or heartbeat received for {timeout}.")
    {
        Timeout = timeout;
    }

    public TimeSpan Timeout { get; }
}
