// Stand-in for the local recogniser workers that Sun installs and starts (Mibevex.KaldiWorker.exe and
// Mibevex.Wav2vecWorker.exe, outside programs): packed in a zip under the worker's executable name, it
// takes the workers' launch arguments, listens on --host:--port and answers their administration
// routes: GET health, GET api/Administration/Information (built from its own arguments and its model
// folder) and POST api/Administration/Stop (then exits). It logs to log-<time>.txt in --log-folder.
// It recognises nothing.
using System.Globalization;
using System.Reflection;
using System.Text.Json;

var options = ParseArguments(args);
var logFolder = Get("--log-folder") ?? AppContext.BaseDirectory;
Directory.CreateDirectory(logFolder);
var logFile = Path.Combine(logFolder, $"log-{DateTime.Now:yyyy-MM-dd-HH-mm-ss-fff}.txt");
using var log = new StreamWriter(logFile, append: true) { AutoFlush = true };
void Log(string message)
{
    lock (log)
        log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}");
}

var executableName = Path.GetFileNameWithoutExtension(Environment.ProcessPath) ?? "";
// The engine the started worker stands for, read from the name it was installed under
var engine = executableName.Contains("wav2vec", StringComparison.OrdinalIgnoreCase) ? "wav2vec" : "kaldi";
Log($"Started as {executableName} ({engine}) with: {string.Join(" ", args)}");

var modelPath = Get("--model-path");
if (string.IsNullOrWhiteSpace(modelPath) || !Directory.Exists(modelPath))
{
    Log($"The model folder '{modelPath}' does not exist");
    return 2;
}
modelPath = Path.GetFullPath(modelPath);
var host = Get("--host") ?? "127.0.0.1";
if (!int.TryParse(Get("--port"), NumberStyles.None, CultureInfo.InvariantCulture, out var port))
{
    Log($"Invalid --port '{Get("--port")}'");
    return 2;
}
var name = Get("--name") ?? $"{engine}-{port}";
var workers = int.TryParse(Get("--MaximumNumberOfWorkers") ?? Get("--number-of-workers"), out var count) ? count : 1;
var hardwareAcceleration = Get("--hardware-acceleration") is { } acceleration && acceleration != "auto" ? acceleration : "cpu";
var model = ReadModelConfig(modelPath);
var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString();

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
var app = builder.Build();
app.Urls.Add($"http://{host}:{port}");
var json = new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

app.MapGet("/health", () =>
{
    Log("GET health: Healthy");
    return Results.Text("Healthy");
});
app.MapGet("/api/Administration/Information", () =>
{
    Log("GET api/Administration/Information");
    return Results.Json(new
    {
        name,
        version,
        machine_name = Environment.MachineName,
        model_path = modelPath,
        number_of_workers = workers,
        number_of_available_workers = workers,
        number_of_workers_in_use = 0,
        recognition_engine = engine,
        hardware_acceleration = hardwareAcceleration,
        model = new
        {
            id = model.GetValueOrDefault("id", Path.GetFileName(modelPath)),
            name = model.GetValueOrDefault("friendly-name", Path.GetFileName(modelPath)),
            language = model.GetValueOrDefault("language", ""),
            description = model.GetValueOrDefault("friendly-description", ""),
            date = model.GetValueOrDefault("creation-date", ""),
            tag = model.GetValueOrDefault("tag", ""),
            num_workers_available = workers
        }
    }, json);
});
app.MapPost("/api/Administration/Stop", (IHostApplicationLifetime lifetime) =>
{
    Log("POST api/Administration/Stop: stopping");
    // Stops once this answer is sent
    lifetime.ApplicationStopping.Register(() => Log("Stopping"));
    _ = Task.Run(async () =>
    {
        await Task.Delay(100);
        lifetime.StopApplication();
    });
    return Results.Ok();
});

try
{
    await app.StartAsync();
}
catch (Exception ex)
{
    Log($"Cannot listen on {host}:{port}: {ex.Message}");
    return 1;
}
Log($"Listening on http://{host}:{port}/ with the model in '{modelPath}'");
await app.WaitForShutdownAsync();
Log("Stopped");
return 0;

string? Get(string option) => options.TryGetValue(option, out var value) ? value : null;

// "--option value" pairs and bare "--flag"s, a flag being followed by another option or nothing
static Dictionary<string, string?> ParseArguments(string[] arguments)
{
    var parsed = new Dictionary<string, string?>(StringComparer.Ordinal);
    for (var i = 0; i < arguments.Length; i++)
    {
        if (!arguments[i].StartsWith('-'))
            continue;
        var hasValue = i + 1 < arguments.Length && !arguments[i + 1].StartsWith("--", StringComparison.Ordinal);
        parsed[arguments[i]] = hasValue ? arguments[++i] : null;
    }
    return parsed;
}

// The top-level "key: value" lines of the model's worker_config.yaml, if it has one
static Dictionary<string, string> ReadModelConfig(string modelFolder)
{
    var values = new Dictionary<string, string>(StringComparer.Ordinal);
    var file = Path.Combine(modelFolder, "worker_config.yaml");
    if (!File.Exists(file))
        return values;
    foreach (var line in File.ReadLines(file))
    {
        if (line.Length == 0 || char.IsWhiteSpace(line[0]) || line.StartsWith('#'))
            continue;
        var colon = line.IndexOf(':');
        if (colon <= 0)
            continue;
        var value = line[(colon + 1)..].Trim().Trim('"', '\'');
        if (value.Length > 0)
            values[line[..colon].Trim()] = value;
    }
    return values;
}
