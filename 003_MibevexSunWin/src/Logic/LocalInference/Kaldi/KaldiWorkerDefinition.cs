using System.Globalization;
using System.Net.Http;

namespace Mibevex.SunWin.Logic.LocalInference.Kaldi;

/// <summary>
/// The Kaldi worker: a Kaldi model folder served over HTTP and websockets.
/// </summary>
public sealed class KaldiWorkerDefinition : ILocalWorkerDefinition
{
  private static readonly string[] ManagedOptions =
    [KaldiWorkerOptions.Name, KaldiWorkerOptions.Host, KaldiWorkerOptions.Port, KaldiWorkerOptions.LogFolder];

  private readonly IHttpClientFactory httpClientFactory;

  public KaldiWorkerDefinition(IHttpClientFactory httpClientFactory)
  {
    this.httpClientFactory = httpClientFactory;
    StartFields = new LocalWorkerStartFields(
      KaldiWorkerOptions.ModelPath,
      "The Kaldi model folder, the one holding worker_config.yaml",
      KaldiWorkerOptions.LogLevel,
      null,
      LocalWorkerStartFields.OptionNamesOf(typeof(KaldiWorkerOptions),
        ManagedOptions.Concat([KaldiWorkerOptions.ModelPath, KaldiWorkerOptions.LogLevel])));
  }

  public string WorkerType => "kaldi";
  public string DisplayName => "Kaldi worker";
  public string ExecutableFileName => "Mibevex.KaldiWorker.exe";
  public IReadOnlyList<string> RequiredArguments { get; } = [KaldiWorkerOptions.ModelPath];
  public LocalWorkerStartFields StartFields { get; }

  public void ApplyManagedArguments(WorkerArguments arguments, LocalWorkerLaunchContext context)
  {
    arguments.Set(KaldiWorkerOptions.Name, context.InstanceName);
    arguments.Set(KaldiWorkerOptions.Host, context.Host);
    arguments.Set(KaldiWorkerOptions.Port, context.Port.ToString(CultureInfo.InvariantCulture));
    arguments.Set(KaldiWorkerOptions.LogFolder, context.LogFolder);
  }

  public string? TryFindLogFile(WorkerArguments arguments, string installFolder, DateTime startedAt) =>
    LocalWorkerLogFiles.TryFind(arguments.Get(KaldiWorkerOptions.LogFolder) ?? installFolder, startedAt);

  public ILocalWorkerProbe CreateProbe(Uri baseAddress) =>
    new KaldiWorkerProbe(httpClientFactory.CreateClient("KaldiWorker"), baseAddress);
}
