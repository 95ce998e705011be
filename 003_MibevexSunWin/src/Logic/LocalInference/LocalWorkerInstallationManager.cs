using System.Diagnostics;
using System.IO;
using System.IO.Compression;

using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.LocalInference
{
    /// <summary>
    /// Discovers the local inference workers installed on the machine and installs or removes them.
    ///
    /// Several versions of a same worker can be installed in parallel: each installation has its own folder, named
    /// after the worker executable and its version.
    /// </summary>
    public sealed class LocalWorkerInstallationManager
    {
        private const string InProgressPrefix = ".installing-";
        private const string RemovingPrefix = ".removing-";
        // An install requires that much more free space once the worker is expanded
        private const long FreeSpaceMargin = 200L * 1024 * 1024;

        private readonly IReadOnlyList<ILocalWorkerDefinition> definitions;
        private readonly ILogger logger;
        private readonly object lockObject = new object();
        // Names of the extract folders of the installs that are running
        private readonly HashSet<string> activeExtractFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private IReadOnlyList<LocalWorkerInstallation> installations = Array.Empty<LocalWorkerInstallation>();
        /// <summary>folder where the local workers are installed</summary>
        public string WorkersFolder { get; }

        public IReadOnlyList<LocalWorkerInstallation> Installations
        {
            get { lock (lockObject) { return installations; } }
        }

        /// <summary>Raised after every <see cref="Scan"/>, even when the list is unchanged</summary>
        public event EventHandler InstallationsChanged;

        /// <summary>
        /// <paramref name="workersFolder"/> is where the local workers are installed.
        /// </summary>
        public LocalWorkerInstallationManager(
            string workersFolder,
            IEnumerable<ILocalWorkerDefinition> definitions,
            ILogger logger)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(workersFolder);
            WorkersFolder = Path.GetFullPath(workersFolder);
            this.definitions = definitions.ToList();
            this.logger = logger;
        }

        /// <summary>Re-reads the worker folders; <see cref="InstallationsChanged"/> is raised even if nothing changed</summary>
        public IReadOnlyList<LocalWorkerInstallation> Scan()
        {
            var found = new List<LocalWorkerInstallation>();
            if (Directory.Exists(WorkersFolder))
            {
                foreach (var folder in Directory.EnumerateDirectories(WorkersFolder))
                {
                    var name = Path.GetFileName(folder);
                    // Folders left behind by an interrupted install or un-install
                    if (name.StartsWith(InProgressPrefix, StringComparison.Ordinal)
                        || name.StartsWith(RemovingPrefix, StringComparison.Ordinal))
                    {
                        bool active;
                        lock (lockObject) { active = activeExtractFolders.Contains(name); }
                        if (!active)
                            TryDeleteFolder(folder);
                        continue;
                    }
                    if (name.StartsWith('.'))
                        continue;

                    var installation = TryReadInstallation(folder);
                    if (installation is null)
                        logger.LogWarning("Ignores the folder '{Folder}': it does not contain a known worker executable", folder);
                    else
                        found.Add(installation);
                }
            }

            // Sorted by worker type, then newest version first, so the first entry of a type is
            // its latest installed version.
            var sorted = found
                .OrderBy(i => i.WorkerType, StringComparer.Ordinal)
                .ThenByDescending(i => i.Version)
                .ToList();

            // The list is swapped as a whole under the lock; readers of Installations get either
            // the old or the new list, never a half-built one.
            lock (lockObject)
            {
                installations = sorted;
            }
            logger.LogInformation(
                "Found {Count} local worker installation(s) in '{Folder}': {Installations}",
                sorted.Count, WorkersFolder, string.Join(", ", sorted));
            // Raised outside the lock so a handler can read Installations or call Scan without
            // waiting on this lock.
            InstallationsChanged?.Invoke(this, EventArgs.Empty);
            return sorted;
        }

        /// <summary>
        /// Copies the worker from a zip file into the workers folder, replacing an existing installation of the same
        /// worker and version when <paramref name="replaceExisting"/> is set.
        /// </summary>
        public async Task<LocalWorkerInstallation> InstallFromZipAsync(
            string zipFile,
            bool replaceExisting = false,
            IProgress<double> progress = null,
            CancellationToken cancellationToken = default)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(zipFile);
            logger.LogInformation("Installs local worker from '{ZipFile}'", zipFile);
            Directory.CreateDirectory(WorkersFolder);
            // Expanded in a sibling folder, then moved in place
            var extractFolder = Path.Combine(WorkersFolder, InProgressPrefix + Guid.NewGuid().ToString("N"));
            lock (lockObject) { activeExtractFolders.Add(Path.GetFileName(extractFolder)); }
            string targetFolder;
            try
            {
                var entryPath = await Task
                    .Run(() => Extract(zipFile, extractFolder, progress, cancellationToken), cancellationToken)
                    .ConfigureAwait(false);
                // A package with a single top-level folder has the executable inside it
                var packageFolder = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(extractFolder, entryPath)))!;
                var installation = (TryReadInstallation(packageFolder))
                    ?? throw new InvalidDataException($"The worker executable '{entryPath}' in '{zipFile}' could not be read");
                targetFolder = Path.Combine(WorkersFolder,
                    $"{Path.GetFileNameWithoutExtension(installation.ExecutablePath)}-{installation.Version}");
                if (Directory.Exists(targetFolder))
                {
                    if (!replaceExisting)
                    {
                        throw new InvalidOperationException(
                            $"{installation.WorkerType} version {installation.Version} is already installed in '{targetFolder}'");
                    }
                    logger.LogInformation("Replaces the existing installation in '{Folder}'", targetFolder);
                    // The old folder is removed only after the new package has been expanded and
                    // read, so a damaged zip leaves the existing installation untouched.
                    RemoveFolder(targetFolder);
                }
                Directory.Move(packageFolder, targetFolder);
                logger.LogInformation("Installed {WorkerType} version {Version} in '{Folder}'",
                    installation.WorkerType, installation.Version, targetFolder);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to install local worker from '{ZipFile}'", zipFile);
                throw;
            }
            finally
            {
                // Runs on success too: after the move it deletes what remains of the extract
                // folder, or the whole folder when the executable was one level down.
                TryDeleteFolder(extractFolder);
                lock (lockObject) { activeExtractFolders.Remove(Path.GetFileName(extractFolder)); }
            }
            // Rescanning rebuilds the list from disk and raises InstallationsChanged; the folder
            // comparison ignores case, as Windows paths do.
            return Scan().First(i => string.Equals(i.InstallFolder, targetFolder, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Removes the worker package from the workers folder</summary>
        public void Uninstall(LocalWorkerInstallation installation)
        {
            ArgumentNullException.ThrowIfNull(installation);
            var folder = Path.GetFullPath(installation.InstallFolder);
            // Never remove something that is not an installation
            if (!string.Equals(Path.GetDirectoryName(folder), WorkersFolder, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"'{folder}' is not an installation in '{WorkersFolder}'", nameof(installation));

            logger.LogInformation("Uninstalls {Installation}", installation);
            if (Directory.Exists(folder))
                RemoveFolder(folder);
            Scan();
        }

        /// <summary>
        /// Renames the folder to a name <see cref="Scan"/> ignores, so the worker disappears right away, then deletes it
        /// </summary>
        private void RemoveFolder(string folder)
        {
            var doomed = Path.Combine(WorkersFolder, RemovingPrefix + Guid.NewGuid().ToString("N"));
            try
            {
                // A rename fails at once while any file in the folder is open, which is how a
                // running worker keeps its folder from being half deleted.
                Directory.Move(folder, doomed);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                throw new IOException($"'{folder}' is in use, e.g. by a running worker, and cannot be removed", ex);
            }
            // Once renamed, a failed delete only leaves a ".removing-" folder behind, which the
            // next Scan retries.
            TryDeleteFolder(doomed);
        }

        /// <summary>Null when the folder does not contain the worker executable</summary>
        public LocalWorkerInstallation? TryReadInstallation(string folder)
        {
            foreach (var definition in definitions)
            {
                var executable = Path.Combine(folder, definition.ExecutableFileName);
                if (File.Exists(executable))
                {
                    var info = FileVersionInfo.GetVersionInfo(executable);
                    // When FileVersion is not a parsable version string, the version is built from
                    // the numeric version parts instead.
                    if (!Version.TryParse(info.FileVersion, out var version))
                        version = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
                    return new LocalWorkerInstallation(definition.WorkerType, Path.GetFullPath(executable), version,
                        info.ProductVersion);
                }
            }
            return null;
        }

        /// <returns>the entry path of the worker executable inside the package, relative to the package folder</returns>
        private string Extract(string zipFile, string destination, IProgress<double>? progress, CancellationToken cancellationToken)
        {
            using var archive = ZipFile.OpenRead(zipFile);
            var entryPath = FindExecutableEntry(archive)
                ?? throw new InvalidDataException(
                    $"'{zipFile}' does not contain a known worker executable "
                    + $"({string.Join(", ", definitions.Select(d => d.ExecutableFileName))}) "
                    + "at its root or in a single top-level folder");

            // Reject an archive that expands too much before writing anything
            var expandedSize = archive.Entries.Sum(e => e.Length);
            EnsureFreeSpace(expandedSize);

            // The trailing separator keeps the prefix test below from accepting a sibling whose
            // name merely starts with the same text, e.g. ".installing-ab" against
            // ".installing-abc".
            var destinationFull = Path.GetFullPath(destination) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(destinationFull);
            // One 1 MiB buffer is reused for every entry; the FileStream gets buffer size 1, so
            // writes go straight to the file without a second buffer.
            var buffer = new byte[1 << 20];
            long written = 0;
            double lastReported = -1;
            if (progress is not null)
                progress.Report(0);

            foreach (var entry in archive.Entries)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var entryPathFull = Path.GetFullPath(Path.Combine(destinationFull, entry.FullName));
                // ZipSlip: never expand an entry next to the install folder
                if (!entryPathFull.StartsWith(destinationFull, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException($"The zip entry '{entry.FullName}' points outside the install folder");

                if (string.IsNullOrEmpty(entry.Name)) // A directory
                {
                    Directory.CreateDirectory(entryPathFull);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(entryPathFull)!);
                using (var source = entry.Open())
                using (var target = new FileStream(entryPathFull, FileMode.CreateNew, FileAccess.Write,
                    FileShare.None, bufferSize: 1, FileOptions.SequentialScan))
                {
                    // Reserving the full length up front makes a disk that fills up fail early
                    // instead of midway through a file.
                    target.SetLength(entry.Length);
                    int count;
                    while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        target.Write(buffer, 0, count);
                        written += count;
                        // Reported every 0.1 %, not for every megabyte
                        var value = expandedSize == 0 ? 1.0 : (double)written / expandedSize;
                        if (value - lastReported >= 0.001)
                        {
                            lastReported = value;
                            if (progress is not null)
                                progress.Report(value);
                        }
                    }
                }
                File.SetLastWriteTime(entryPathFull, entry.LastWriteTime.DateTime);
            }
            if (progress is not null)
                progress.Report(1);
            return entryPath;
        }

        /// <summary>
        /// A zip contains the worker executable either at its root or in a single top-level folder
        /// </summary>
        private string? FindExecutableEntry(ZipArchive archive)
        {
            foreach (var definition in definitions)
            {
                var fileName = archive.Entries
                    .Select(e => e.FullName.Replace('\\', '/'))
                    .Where(name =>
                    {
                        var parts = name.Split('/');
                        // At most two path parts: "worker.exe" at the root or "pkg/worker.exe" one
                        // folder down; the shortest match wins, so the root copy is preferred.
                        return parts.Length <= 2
                               && parts[^1].Equals(definition.ExecutableFileName, StringComparison.OrdinalIgnoreCase);
                    })
                    .OrderBy(name => name.Length)
                    .FirstOrDefault();
                if (fileName is not null)
                    return fileName;
            }
            return null;
        }

        private void EnsureFreeSpace(long requiredBytes)
        {
            var root = Path.GetPathRoot(WorkersFolder);
            // A relative path without a root cannot be checked, so the free-space check is
            // skipped.
            if (string.IsNullOrEmpty(root))
                return;

            var available = new DriveInfo(root).AvailableFreeSpace;
            // E.g. 300 MB expanded needs 500 MB free with the 200 MB margin.
            if (available < requiredBytes + FreeSpaceMargin)
            {
                throw new IOException(
                    $"Not enough disk space on {root} to install the worker: "
                    + $"{(requiredBytes + FreeSpaceMargin) / (1024 * 1024)} MB needed, "
                    + $"{available / (1024 * 1024)} MB available");
            }
        }

        private void TryDeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, recursive: true);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                logger.LogWarning(ex, "Failed to delete the temporary folder '{Folder}'", folder);
            }
        }
    }
}
