/*
 * Lifecycle states of a speech recognizer socket, ending as closed, faulted or cancelled.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

public enum SpeechRecognizerSocketState
{
  Created,
  Connecting,
  Streaming,
  Draining,
  Closing,
  Closed,
  Faulted,
  Cancelled
}
