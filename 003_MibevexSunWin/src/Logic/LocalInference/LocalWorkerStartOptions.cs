namespace Mibevex.SunWin.Logic.LocalInference;

/// <summary>
/// What the user chose for starting a worker. Name, port and startup timeout left null are
/// resolved by <see cref="LocalInferenceManager.StartWorkerAsync"/>: the next free port, the name
/// "{WorkerType}-{port}" and <see cref="LocalInferenceSettings.StartupTimeout"/>.
/// </summary>
public sealed class LocalWorkerStartOptions
{
  /// <summary>The worker's own options, without the ones Sun manages.</summary>
  public WorkerArguments Arguments { get; init; } = new();
  public string? Name { get; init; }
  public int? Port { get; init; }
  public TimeSpan? StartupTimeout { get; init; }
}
