/*
 * Kinds of message sent over the speech socket.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

internal enum SpeechSocketMessageKind
{
  Connect,
  Audio,
  Text,
  Eos,
  Heartbeat
}
