using System.Net.Http;

using Mibevex.SunWin.Logic.LocalInference.Kaldi;
using Mibevex.Wav2vecWorker.ApiClient;

namespace Mibevex.SunWin.Logic.LocalInference.Wav2vec;

/// <summary>
/// Probes a local wav2vec worker through its API client, with the health words and rules of
/// <see cref="KaldiWorkerProbe"/>. Worker information is read once, on the first ready probe.
/// </summary>
internal sealed class Wav2vecWorkerProbe : ILocalWorkerProbe
{
  private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

  private readonly IWav2vecWorkerClient client;
  private WorkerInformationResponse? information;

  public Wav2vecWorkerProbe(IWav2vecWorkerClient client)
  {
    this.client = client;
  }

  public async Task<LocalWorkerProbeResult> ProbeAsync(CancellationToken cancellationToken)
  {
    using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
    timeout.CancelAfter(RequestTimeout);
    try
    {
      string healthText;
      try
      {
        healthText = (await client.GetHealthAsync(timeout.Token).ConfigureAwait(false) ?? "").Trim();
      }
      catch (ApiException ex)
      {
        // An unhealthy worker answers with an error status and its health in the body
        healthText = (ex.Response ?? "").Trim();
        if (KaldiWorkerProbe.ParseHealth(healthText) == LocalWorkerHealth.Unknown)
        {
          return new LocalWorkerProbeResult(true, LocalWorkerHealth.Unknown, false, null, null,
            $"HTTP {ex.StatusCode}: unexpected health '{KaldiWorkerProbe.Shorten(healthText)}'");
        }
      }
      LocalWorkerHealth health = KaldiWorkerProbe.ParseHealth(healthText);
      if (health == LocalWorkerHealth.Unknown)
      {
        return new LocalWorkerProbeResult(true, health, false, null, null, $"unexpected health '{KaldiWorkerProbe.Shorten(healthText)}'");
      }
      bool ready = health == LocalWorkerHealth.Healthy || health == LocalWorkerHealth.Degraded;
      if (ready && information is null)
      {
        try
        {
          information = await client.GetWorkerInformationAsync(timeout.Token).ConfigureAwait(false);
        }
        catch (ApiException)
        {
          // Missing details never fail the probe; the next ready probe tries again
        }
      }
      return new LocalWorkerProbeResult(true, health, ready, KaldiWorkerProbe.Describe(healthText, information), information, null);
    }
    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
    {
      return LocalWorkerProbeResult.NotResponding($"No answer within {RequestTimeout.TotalSeconds:0} s");
    }
    catch (HttpRequestException ex)
    {
      return LocalWorkerProbeResult.NotResponding(ex.Message);
    }
  }

  public async Task<bool> RequestStopAsync(CancellationToken cancellationToken)
  {
    using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
    timeout.CancelAfter(RequestTimeout);
    try
    {
      await client.StopWorkerAsync(timeout.Token).ConfigureAwait(false);
      return true;
    }
    catch (Exception ex) when (ex is ApiException or HttpRequestException or OperationCanceledException)
    {
      return false;
    }
  }
}
