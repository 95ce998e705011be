using Mibevex.Wav2vecWorker.ApiClient;

namespace Mibevex.SunWin.Logic.LocalInference;

/// <summary>
/// The outcome of one probe of a running worker.
/// </summary>
public sealed class LocalWorkerProbeResult
{
  public LocalWorkerProbeResult(bool reachable, LocalWorkerHealth health, bool ready, string? description,
    WorkerInformationResponse? information, string? error)
  {
    IsReachable = reachable;
    Health = health;
    IsReady = ready;
    Description = description;
    Information = information;
    Error = error;
  }

  /// <summary>The worker did not answer.</summary>
  public static LocalWorkerProbeResult NotResponding(string error) =>
    new(false, LocalWorkerHealth.Unknown, false, null, null, error);

  public bool IsReachable { get; }
  public LocalWorkerHealth Health { get; }
  /// <summary>Whether the worker can be used: healthy or degraded.</summary>
  public bool IsReady { get; }
  public string? Description { get; }
  /// <summary>What the worker says about itself and its model, once read.</summary>
  public WorkerInformationResponse? Information { get; }
  public string? Error { get; }

  /// <summary>The running state this probe shows.</summary>
  public LocalWorkerState State => !IsReachable
    ? LocalWorkerState.NotResponding
    : Health switch
    {
      LocalWorkerHealth.Healthy => LocalWorkerState.Ready,
      LocalWorkerHealth.Degraded => LocalWorkerState.Degraded,
      _ => LocalWorkerState.Unhealthy
    };
}
