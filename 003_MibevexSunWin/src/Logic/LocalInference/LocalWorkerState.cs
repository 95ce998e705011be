/*
 * Lifecycle states of a local worker process, from creation to being stopped or crashed.
 */
namespace Mibevex.SunWin.Logic.LocalInference;

public enum LocalWorkerState
{
  Created,
  Starting,
  Ready,
  Degraded,
  Unhealthy,
  NotResponding,
  Stopping,
  Stopped,
  Crashed
}
