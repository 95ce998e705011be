using System.IO;

using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.LocalInference
{
    /// <summary>
    /// The local inference workers of Sun: the installed ones (<see cref="LocalWorkerInstallationManager"/>), and the
    /// running ones, each on a port of <see cref="LocalWorkerPortAllocator"/>, logging under <see cref="LogsFolder"/>.
    /// </summary>
    public sealed class LocalInferenceManager : IDisposable
    {
        private readonly LocalInferenceSettings settings;
        private readonly LocalWorkerInstallationManager installationManager;
        private readonly LocalWorkerPortAllocator portAllocator;
        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger logger;
        private readonly object lockObject = new object();
        private List<LocalWorkerProcess> workers = new();

        public LocalInferenceManager(
            ApplicationInformation applicationInformation,
            LocalInferenceSettings settings,
            IEnumerable<ILocalWorkerDefinition> definitions,
            ILoggerFactory loggerFactory)
        {
            this.settings = settings;
            this.loggerFactory = loggerFactory;
            logger = loggerFactory.CreateLogger<LocalInferenceManager>();
            Definitions = definitions.ToList();
            installationManager = new LocalWorkerInstallationManager(
                Path.Combine(applicationInformation.LocalInferenceFolder, "Workers"), Definitions,
                loggerFactory.CreateLogger<LocalWorkerInstallationManager>());
            portAllocator = new LocalWorkerPortAllocator(settings.FirstPort, settings.LastPort);
            LogsFolder = GetLogsFolder(applicationInformation.LocalInferenceFolder);
            installationManager.InstallationsChanged += (_, _) => InstallationsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Where the workers started by Sun log, one folder per worker name</summary>
        public static string GetLogsFolder(string localInferenceFolder) => Path.Combine(localInferenceFolder, "Logs");

        /// <summary>Where worker zip files are installed</summary>
        public string RootFolder => installationManager.WorkersFolder;

        public string LogsFolder { get; }

        public IReadOnlyList<ILocalWorkerDefinition> Definitions { get; }

        public IReadOnlyList<LocalWorkerInstallation> Installations => installationManager.Installations;

        /// <summary>The workers started and not exited yet</summary>
        public IReadOnlyList<LocalWorkerProcess> Workers
        {
            get { lock (lockObject) { return workers; } }
        }

        public IReadOnlyCollection<int> ReservedPorts => portAllocator.ReservedPorts;

        public event EventHandler InstallationsChanged;
        /// <summary>A worker was started or has exited</summary>
        public event EventHandler WorkersChanged;
        public event EventHandler<LocalWorkerStateChangedEventArgs> WorkerStateChanged;

        public IReadOnlyList<LocalWorkerInstallation> ScanInstallations() => installationManager.Scan();

        public Task<LocalWorkerInstallation> InstallWorkerAsync(string zipFile, bool replaceExisting,
            IProgress<double> progress, CancellationToken cancellationToken) =>
            installationManager.InstallFromZipAsync(zipFile, replaceExisting, progress, cancellationToken);

        public void UninstallWorker(LocalWorkerInstallation installation) => installationManager.Uninstall(installation);

        /// <summary>
        /// Starts a worker of the installation and returns it once it is ready. A port that cannot be had, a process
        /// that does not start, exits or is not ready in time all throw <see cref="LocalWorkerStartException"/>.
        /// </summary>
        public async Task<LocalWorkerProcess> StartWorkerAsync(
            LocalWorkerInstallation installation,
            LocalWorkerStartOptions options,
            CancellationToken cancellationToken = default)
        {
            var definition = Definitions.FirstOrDefault(d => d.WorkerType == installation.WorkerType)
                ?? throw new LocalWorkerStartException($"Sun does not know the worker type '{installation.WorkerType}'", null);
            int port;
            try
            {
                port = portAllocator.Reserve(options.Port);
            }
            catch (InvalidOperationException ex)
            {
                throw new LocalWorkerStartException(ex.Message, null, ex);
            }

            var name = options.Name ?? $"{definition.WorkerType}-{port}";
            var context = new LocalWorkerLaunchContext(name, settings.Host, port, Path.Combine(LogsFolder, name));
            var arguments = new WorkerArguments(options.Arguments);
            definition.ApplyManagedArguments(arguments, context);
            LocalWorkerProcess worker;
            try
            {
                Directory.CreateDirectory(context.LogFolder);
                worker = new LocalWorkerProcess(installation, definition, new WorkerArguments(options.Arguments),
                    arguments, context, loggerFactory.CreateLogger<LocalWorkerProcess>());
            }
            catch
            {
                portAllocator.Release(port);
                throw;
            }
            worker.StateChanged += OnWorkerStateChanged;
            lock (lockObject)
            {
                workers = workers.Append(worker).ToList();
            }
            WorkersChanged?.Invoke(this, EventArgs.Empty);

            await worker.StartAsync(options.StartupTimeout ?? settings.StartupTimeout, cancellationToken).ConfigureAwait(false);
            return worker;
        }

        public Task StopWorkerAsync(LocalWorkerProcess worker) => worker.StopAsync(settings.StopTimeout);

        public Task StopAllWorkersAsync() => Task.WhenAll(Workers.Select(StopWorkerAsync));

        /// <summary>Stops the running workers</summary>
        public void Dispose()
        {
            try
            {
                StopAllWorkersAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to stop the local workers");
            }
            foreach (var worker in Workers)
                worker.Dispose();
        }

        /// <summary>An exited worker leaves the list and frees its port</summary>
        private void OnWorkerStateChanged(object? sender, LocalWorkerStateChangedEventArgs e)
        {
            var worker = (LocalWorkerProcess)sender!;
            WorkerStateChanged?.Invoke(worker, e);
            if (e.NewState is not (LocalWorkerState.Stopped or LocalWorkerState.Crashed))
                return;
            lock (lockObject)
            {
                workers = workers.Where(w => w != worker).ToList();
            }
            portAllocator.Release(worker.Port);
            WorkersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
