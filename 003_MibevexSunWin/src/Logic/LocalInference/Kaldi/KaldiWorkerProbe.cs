/*
 * Checks over HTTP whether a local worker process answers and is ready, and can ask it to stop.
 * ProbeAsync reads a plain-text health endpoint and maps it to LocalWorkerHealth. On a ready
 * answer it reads the JSON information endpoint, keeping the result in a field until that read
 * succeeds. KaldiInformation and KaldiModel mirror that JSON's snake_case names and are mapped
 * onto WorkerInformationResponse. Each call is bounded by a five-second timeout linked to the
 * caller's token.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

using Mibevex.Wav2vecWorker.ApiClient;

namespace Mibevex.SunWin.Logic.LocalInference.Kaldi;

internal sealed class KaldiWorkerProbe : ILocalWorkerProbe
{
    /// <summary>
    /// Limit for a whole ProbeAsync or RequestStopAsync call, including the information read inside
    /// a probe.
    /// </summary>
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(5);

    private readonly HttpClient client;
    private readonly Uri healthAddress;
    private readonly Uri informationAddress;
    private readonly Uri stopAddress;
    /// <summary>
    /// Null until a ready probe reads it successfully. Once set, this instance never reads it
    /// again.
    /// </summary>
    private WorkerInformationResponse? information;

    public KaldiWorkerProbe(HttpClient client, Uri baseAddress)
    {
        this.client = client;
        // Relative resolution replaces the last path segment of baseAddress unless it ends in '/',
        // so a base path needs a trailing slash to be kept.
        healthAddress = new Uri(baseAddress, "health");
        informationAddress = new Uri(baseAddress, "api/Administration/Information");
        stopAddress = new Uri(baseAddress, "api/Administration/Stop");
    }

    public async Task<LocalWorkerProbeResult> ProbeAsync(CancellationToken cancellationToken)
    {
        using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Cancels after five seconds or when the caller cancels, whichever comes first.
        timeout.CancelAfter(RequestTimeout);
        try
        {
            using HttpResponseMessage response = await client.GetAsync(healthAddress, timeout.Token).ConfigureAwait(false);
            // Trimmed so that a trailing newline or spaces still match the health names.
            string healthText = (await response.Content.ReadAsStringAsync(timeout.Token).ConfigureAwait(false)).Trim();
            LocalWorkerHealth health = ParseHealth(healthText);
            // An unrecognized body counts as responding but not ready. The status code and the
            // first 100 characters go into the error text.
            if (health == LocalWorkerHealth.Unknown)
            {
                return new LocalWorkerProbeResult(true, health, false, null, null, $"HTTP {(int)response.StatusCode}: unexpected health '{Shorten(healthText)}'");
            }
            // Degraded counts as ready just as Healthy does; Unhealthy is responding but not
            // ready.
            bool ready = health == LocalWorkerHealth.Healthy || health == LocalWorkerHealth.Degraded;
            if (ready && information is null)
            {
                information = await TryReadInformationAsync(timeout.Token).ConfigureAwait(false);
            }
            return new LocalWorkerProbeResult(true, health, ready, Describe(healthText, information), information, null);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // Only the five-second timeout lands here. Cancellation through the caller's own token
            // is not caught and propagates.
            return LocalWorkerProbeResult.NotResponding($"No answer within {RequestTimeout.TotalSeconds:0} s");
        }
        catch (HttpRequestException ex)
        {
            // Connection failures report not responding with the exception message.
            return LocalWorkerProbeResult.NotResponding(ex.Message);
        }
    }

    public async Task<bool> RequestStopAsync(CancellationToken cancellationToken)
    {
        using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        timeout.CancelAfter(RequestTimeout);
        try
        {
            using HttpResponseMessage response = await client.PostAsync(stopAddress, null, timeout.Token).ConfigureAwait(false);
            // A non-success status, a transport error or a timeout returns false. Caller
            // cancellation is also turned into false, because this filter does not check the
            // caller's token.
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException)
        {
            return false;
        }
    }

    private async Task<WorkerInformationResponse?> TryReadInformationAsync(CancellationToken cancellationToken)
    {
        try
        {
            KaldiInformation? kaldi = await client.GetFromJsonAsync<KaldiInformation>(informationAddress, cancellationToken).ConfigureAwait(false);
            // A JSON null yields null, as do the caught exceptions, so the next ready probe
            // retries. A timeout is not caught here and ends the whole probe as not responding.
            return kaldi?.ToWorkerInformation();
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException or NotSupportedException)
        {
            return null;
        }
    }

    internal static LocalWorkerHealth ParseHealth(string text)
    {
        // Only case is ignored: "healthy" maps to Healthy, while "Healthy." maps to Unknown.
        if (text.Equals(nameof(LocalWorkerHealth.Healthy), StringComparison.OrdinalIgnoreCase))
        {
            return LocalWorkerHealth.Healthy;
        }
        if (text.Equals(nameof(LocalWorkerHealth.Degraded), StringComparison.OrdinalIgnoreCase))
        {
            return LocalWorkerHealth.Degraded;
        }
        if (text.Equals(nameof(LocalWorkerHealth.Unhealthy), StringComparison.OrdinalIgnoreCase))
        {
            return LocalWorkerHealth.Unhealthy;
        }
        return LocalWorkerHealth.Unknown;
    }

    /// <summary>
    /// Cuts text over 100 characters to its first 100 plus an ellipsis, so a 150-character body
    /// keeps 101 characters.
    /// </summary>
    internal static string Shorten(string text) => text.Length <= 100 ? text : text[..100] + "…";

    internal static string Describe(string healthText, WorkerInformationResponse? info)
    {
        if (info is null)
        {
            return "Health: " + healthText;
        }
        return $"Health: {healthText}, Worker: {info.Name} v{info.Version}, Model: {info.Model?.Name} ({info.Model?.Language}, {info.Model?.Tag}), Path: {info.Model_path}";
    }

    private sealed class KaldiInformation
    {
        [JsonPropertyName("name")] public string? Name { get; set; }
        [JsonPropertyName("version")] public string? Version { get; set; }
        [JsonPropertyName("machine_name")] public string? MachineName { get; set; }
        [JsonPropertyName("model_path")] public string? ModelPath { get; set; }
        [JsonPropertyName("number_of_workers")] public int NumberOfWorkers { get; set; }
        [JsonPropertyName("number_of_available_workers")] public int NumberOfAvailableWorkers { get; set; }
        [JsonPropertyName("number_of_workers_in_use")] public int NumberOfWorkersInUse { get; set; }
        [JsonPropertyName("recognition_engine")] public string? RecognitionEngine { get; set; }
        [JsonPropertyName("hardware_acceleration")] public string? HardwareAcceleration { get; set; }
        [JsonPropertyName("model")] public KaldiModel? Model { get; set; }

        /// <summary>
        /// Null strings become empty, the engine defaults to "kaldi" and acceleration to "cpu".
        /// Model is always created, with empty fields and 0 workers when the JSON has no model.
        /// </summary>
        public WorkerInformationResponse ToWorkerInformation() => new()
        {
            Name = Name ?? "",
            Version = Version,
            Machine_name = MachineName ?? "",
            Model_path = ModelPath ?? "",
            Number_of_workers = NumberOfWorkers,
            Number_of_available_workers = NumberOfAvailableWorkers,
            Number_of_workers_in_use = NumberOfWorkersInUse,
            Recognition_engine = RecognitionEngine ?? "kaldi",
            Hardware_acceleration = HardwareAcceleration ?? "cpu",
            Model = new WorkerModelInformation
            {
                Id = Model?.Id ?? "",
                Name = Model?.Name ?? "",
                Language = Model?.Language ?? "",
                Description = Model?.Description ?? "",
                Date = Model?.Date ?? "",
                Tag = Model?.Tag ?? "",
                Num_workers_available = Model?.NumWorkersAvailable ?? 0
            }
        };
    }

    private sealed class KaldiModel
    {
        [JsonPropertyName("id")] public string? Id { get; set; }
        [JsonPropertyName("name")] public string? Name { get; set; }
        [JsonPropertyName("language")] public string? Language { get; set; }
        [JsonPropertyName("description")] public string? Description { get; set; }
        [JsonPropertyName("date")] public string? Date { get; set; }
        [JsonPropertyName("tag")] public string? Tag { get; set; }
        [JsonPropertyName("num_workers_available")] public int NumWorkersAvailable { get; set; }
    }
}
