/*
 * Immutable pair holding a WebSocket close status and its optional description.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

using System.Net.WebSockets;

public sealed record SpeechRecognizerSocketCloseInfo(
    WebSocketCloseStatus? Status,
    string? Description);
