/*
 * Heartbeat states of a recognizer connection. The value 3 is skipped, so TimedOut is 4.
 */
namespace Mibevex.SunWin.Logic.OnlineService;

public enum SpeechRecognizerHeartbeatStatus
{
  NotConnected,
  AwaitingTraffic,
  Healthy,
  TimedOut = 4,
  Failed,
  Stopped
}
