/*
 * Checks the state of a local worker and asks it to stop, with both calls cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.LocalInference;

public interface ILocalWorkerProbe
{
  Task<LocalWorkerProbeResult> ProbeAsync(CancellationToken cancellationToken);
  Task<bool> RequestStopAsync(CancellationToken cancellationToken);
}
