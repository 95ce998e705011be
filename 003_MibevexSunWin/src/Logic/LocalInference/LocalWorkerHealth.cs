/*
 * Health levels for a local worker, from unknown to unhealthy.
 */
namespace Mibevex.SunWin.Logic.LocalInference;

public enum LocalWorkerHealth
{
  Unknown,
  Healthy,
  Degraded,
  Unhealthy
}
