using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Mibevex.SunWin.Logic.LocalInference;
using Mibevex.SunWin.Logic.LocalInference.Kaldi;
using Mibevex.SunWin.Logic.LocalInference.Wav2vec;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.LocalInference;

/// <summary>
/// The local inference manager with the stand-in worker (stubs/Mibevex.LocalWorker.StandIn),
/// packed here as a Kaldi or a wav2vec worker zip.
/// </summary>
public sealed class LocalInferenceManagerTests : IDisposable
{
    private static readonly IHttpClientFactory HttpClients = new ServiceCollection().AddHttpClient()
        .BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
    private readonly string folder = Directory.CreateTempSubdirectory("local-inference-").FullName;
    private readonly KaldiWorkerDefinition kaldi = new(HttpClients);
    private readonly Wav2vecWorkerDefinition wav2vec = new(new Wav2vecWorkerClientFactory(HttpClients));
    private readonly LocalInferenceSettings settings;
    private readonly LocalInferenceManager manager;

    public LocalInferenceManagerTests()
    {
        // A port the machine does not use right now is the whole range
        var port = FreePort();
        settings = new LocalInferenceSettings { FirstPort = port, LastPort = port, StartupTimeout = TimeSpan.FromSeconds(30) };
        manager = new LocalInferenceManager(
            new ApplicationInformation { LocalInferenceFolder = Path.Combine(folder, "LocalInference") },
            settings, [wav2vec, kaldi], NullLoggerFactory.Instance);
    }

    public void Dispose()
    {
        // Stops what a failed test left running
        foreach (var worker in manager.Workers)
            worker.Kill();
        manager.Dispose();
        Directory.Delete(folder, recursive: true);
    }

    [Fact]
    public async Task InstalledWorkerStartsOnAFreePortAnswersItsInformationAndStops()
    {
        var installation = await InstallAsync();
        Assert.Equal([installation], manager.ScanInstallations());
        var model = ModelFolder();
        // The start dialog's form, filled in with the model folder only
        var form = new StartLocalWorkerViewModel([installation], installation, manager.Definitions, settings,
            manager.LogsFolder, null, null) { ModelPath = model };
        Assert.True(form.CanStart, form.ValidationMessage);

        var worker = await manager.StartWorkerAsync(installation, form.BuildOptions());

        Assert.Equal(LocalWorkerState.Ready, worker.State);
        Assert.Equal([worker.Port], manager.ReservedPorts);
        Assert.Equal($"kaldi-{worker.Port}", worker.Name);
        var information = worker.LastProbe!.Information!;
        Assert.Equal(worker.Name, information.Name);
        Assert.Equal(model, information.Model_path);
        Assert.Equal(("m1", "Model One", "da"), (information.Model.Id, information.Model.Name, information.Model.Language));
        Assert.StartsWith(Path.Combine(manager.LogsFolder, worker.Name), worker.LogFile);

        await manager.StopWorkerAsync(worker);

        Assert.Equal((LocalWorkerState.Stopped, 0), (worker.State, worker.ExitCode));
        Assert.Empty(manager.Workers);
        Assert.Empty(manager.ReservedPorts);
    }

    [Fact]
    public async Task Wav2vecWorkerIsProbedThroughItsApiClient()
    {
        var installation = await InstallAsync(wav2vec);
        var arguments = ModelArguments(ModelFolder());
        arguments.Set(Wav2vecWorkerOptions.HardwareAcceleration, "cuda");

        var worker = await manager.StartWorkerAsync(installation, new LocalWorkerStartOptions { Arguments = arguments, Name = "dictation" });

        Assert.Equal(LocalWorkerState.Ready, worker.State);
        var information = worker.LastProbe!.Information!;
        Assert.Equal(("dictation", "wav2vec", "cuda", "Model One"),
            (information.Name, information.Recognition_engine, information.Hardware_acceleration, information.Model.Name));
        await manager.StopWorkerAsync(worker);
        Assert.Equal(LocalWorkerState.Stopped, worker.State);
    }

    [Fact]
    public async Task SecondInstallOfTheSameVersionIsRefused()
    {
        await InstallAsync();

        await Assert.ThrowsAsync<InvalidOperationException>(() => InstallAsync());
    }

    [Fact]
    public async Task StartOnAPortInUseFailsWithItsMessage()
    {
        var installation = await InstallAsync();
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;

        var error = await Assert.ThrowsAsync<LocalWorkerStartException>(() => manager.StartWorkerAsync(installation,
            new LocalWorkerStartOptions { Arguments = ModelArguments(ModelFolder()), Port = port }));

        Assert.Equal($"Port {port} is already used by another program", error.Message);
        Assert.Empty(manager.Workers);
    }

    [Fact]
    public async Task WorkerThatExitsBeforeItIsReadyFailsWithItsExitCode()
    {
        var installation = await InstallAsync();
        var arguments = new WorkerArguments();
        arguments.Set(KaldiWorkerOptions.ModelPath, Path.Combine(folder, "no-model"));

        var error = await Assert.ThrowsAsync<LocalWorkerStartException>(() =>
            manager.StartWorkerAsync(installation, new LocalWorkerStartOptions { Arguments = arguments }));

        Assert.Equal(2, error.ExitCode);
        Assert.Empty(manager.ReservedPorts);
    }

    /// <summary>Installs the stand-in's build output, zipped with its program named as the worker (Kaldi by default)</summary>
    private async Task<LocalWorkerInstallation> InstallAsync(ILocalWorkerDefinition? definition = null)
    {
        definition ??= kaldi;
        var standIn = typeof(LocalInferenceManagerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "LocalWorkerStandInFolder").Value!;
        var program = "Mibevex.LocalWorker.StandIn" + (OperatingSystem.IsWindows() ? ".exe" : "");
        var zip = Path.Combine(folder, definition.WorkerType + "-worker.zip");
        File.Delete(zip);
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            foreach (var file in Directory.GetFiles(standIn))
            {
                var name = Path.GetFileName(file);
                archive.CreateEntryFromFile(file, name == program ? definition.ExecutableFileName : name);
            }
        }
        var installation = await manager.InstallWorkerAsync(zip, replaceExisting: false, null, CancellationToken.None);
        // Windows has no execute bit; the install writes plain files
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(installation.ExecutablePath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return installation;
    }

    private string ModelFolder()
    {
        var model = Directory.CreateDirectory(Path.Combine(folder, "model")).FullName;
        File.WriteAllText(Path.Combine(model, "worker_config.yaml"), "id: m1\nfriendly-name: Model One\nlanguage: da\ntag: test\n");
        return model;
    }

    private static WorkerArguments ModelArguments(string model)
    {
        var arguments = new WorkerArguments();
        arguments.Set(KaldiWorkerOptions.ModelPath, model);
        return arguments;
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
