/*
 * Immutable, numbered log record produced for one speech socket.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

using Microsoft.Extensions.Logging;

public sealed record SpeechRecognizerSocketLogEntry(
    long Sequence,
    DateTimeOffset Timestamp,
    LogLevel Level,
    string EventName,
    string Message);
