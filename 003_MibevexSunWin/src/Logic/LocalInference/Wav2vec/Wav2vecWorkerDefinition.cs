using System.Globalization;

using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.LocalInference.Wav2vec;

/// <summary>
/// The wav2vec worker: an ONNX wav2vec model served over HTTP and websockets.
/// </summary>
public sealed class Wav2vecWorkerDefinition : ILocalWorkerDefinition
{
  private static readonly string[] ManagedOptions =
    [Wav2vecWorkerOptions.Name, Wav2vecWorkerOptions.Host, Wav2vecWorkerOptions.Port, Wav2vecWorkerOptions.LogFolder];

  private readonly IWav2vecWorkerClientFactory clientFactory;

  public Wav2vecWorkerDefinition(IWav2vecWorkerClientFactory clientFactory)
  {
    this.clientFactory = clientFactory;
    StartFields = new LocalWorkerStartFields(
      Wav2vecWorkerOptions.ModelPath,
      "The wav2vec model folder",
      Wav2vecWorkerOptions.LogLevel,
      Wav2vecWorkerOptions.HardwareAcceleration,
      LocalWorkerStartFields.OptionNamesOf(typeof(Wav2vecWorkerOptions),
        ManagedOptions.Concat([Wav2vecWorkerOptions.ModelPath, Wav2vecWorkerOptions.LogLevel, Wav2vecWorkerOptions.HardwareAcceleration])));
  }

  public string WorkerType => "wav2vec";
  public string DisplayName => "wav2vec worker";
  public string ExecutableFileName => "Mibevex.Wav2vecWorker.exe";
  public IReadOnlyList<string> RequiredArguments { get; } = [Wav2vecWorkerOptions.ModelPath];
  public LocalWorkerStartFields StartFields { get; }

  public void ApplyManagedArguments(WorkerArguments arguments, LocalWorkerLaunchContext context)
  {
    arguments.Set(Wav2vecWorkerOptions.Name, context.InstanceName);
    arguments.Set(Wav2vecWorkerOptions.Host, context.Host);
    arguments.Set(Wav2vecWorkerOptions.Port, context.Port.ToString(CultureInfo.InvariantCulture));
    arguments.Set(Wav2vecWorkerOptions.LogFolder, context.LogFolder);
  }

  public string? TryFindLogFile(WorkerArguments arguments, string installFolder, DateTime startedAt) =>
    LocalWorkerLogFiles.TryFind(arguments.Get(Wav2vecWorkerOptions.LogFolder) ?? installFolder, startedAt);

  public ILocalWorkerProbe CreateProbe(Uri baseAddress) => new Wav2vecWorkerProbe(clientFactory.Create(baseAddress));
}
