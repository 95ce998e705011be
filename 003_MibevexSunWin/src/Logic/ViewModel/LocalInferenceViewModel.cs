using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;
using System.Windows;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.LocalInference;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.ViewModel
{
   /// <summary>
   /// The local inference tab: installed workers and their running processes.
   /// </summary>
   public sealed partial class LocalInferenceViewModel : ViewModelBase
   {
      /// <summary>How often running workers are re-checked for readiness, ports and exit.</summary>
      private static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(1);

      private readonly LocalInferenceManager manager;
      private readonly LocalInferenceSettings settings;
      private readonly ILocalInferenceUserInterface ui;
      private readonly ILogger<LocalInferenceViewModel> logger;

      /// <summary>Polls workers while the tab is shown.</summary>
      private DispatcherTimer? refreshTimer;

      /// <summary>Whether the next worker appearing in the tree gets selected.</summary>
      private bool selectNextNewWorker;

      /// <summary>Installed workers and their processes, one node per installation.</summary>
      public ObservableCollection<LocalWorkerInstallationNodeViewModel> Installations { get; } = [];

      /// <summary>Whether any worker is installed, for the empty-state hint.</summary>
      public bool HasInstallations => Installations.Count > 0;

      /// <summary>The installed nodes.</summary>
      private IEnumerable<LocalWorkerInstallationNodeViewModel> InstalledNodes => Installations.Where(n => n.IsInstalled);

      /// <summary>Every worker process, across all installations.</summary>
      private IEnumerable<LocalWorkerViewModel> AllWorkers => Installations.SelectMany(n => n.Workers);
      /// <summary>Serialises mutations of the tree between the UI thread and background work.</summary>
      private readonly object treeLock = new();

      private LocalInferenceTreeItemViewModel? _SelectedItem;

      /// <summary>The selected tree item, if any.</summary>
      public LocalInferenceTreeItemViewModel? SelectedItem {
         get => _SelectedItem;
         set {
            LocalInferenceTreeItemViewModel? previous = _SelectedItem;
            // SetField returns true only when the value actually changes. That is why the previous
            // item is captured before it: re-selecting the same item never clears its flag.
            if (SetField(ref _SelectedItem, value)) {
               if (previous != null) {
                  previous.IsSelected = false;
               }
               if (value != null) {
                  value.IsSelected = true;
               }
               OnPropertyChanged(nameof(SelectedWorker));
               OnPropertyChanged(nameof(SelectedInstallation));
               OnPropertyChanged(nameof(HasSelection));
               InvalidateCommands();
            }
         }
      }

      /// <summary>The selected worker, if a worker (not an installation folder) is selected.</summary>
      public LocalWorkerViewModel? SelectedWorker => SelectedItem as LocalWorkerViewModel;

      /// <summary>The selected installation folder, if one is selected.</summary>
      public LocalWorkerInstallationNodeViewModel? SelectedInstallation => SelectedItem as LocalWorkerInstallationNodeViewModel;

      /// <summary>Whether anything is selected.</summary>
      public bool HasSelection => SelectedItem != null;

      /// <summary>Where worker zip files are installed.</summary>
      public string RootFolder => manager.RootFolder;

      /// <summary>What the port range holds right now.</summary>
      private string _PortSummary = "";

      public string PortSummary { get => _PortSummary; private set => SetField(ref _PortSummary, value); }

      private bool _IsInstalling;

      /// <summary>Whether an installation is in progress; blocks rescanning and a second
      /// installation, because both replace folders under the one <see cref="RootFolder"/>.</summary>
      public bool IsInstalling { get => _IsInstalling; private set => SetField(ref _IsInstalling, value); }

      private string _InstallingText = "";

      /// <summary>What is being installed, shown while <see cref="IsInstalling"/>.</summary>
      public string InstallingText { get => _InstallingText; private set => SetField(ref _InstallingText, value); }

      private double _InstallProgress;

      /// <summary>Installation progress in percent.</summary>
      public double InstallProgress { get => _InstallProgress; private set => SetField(ref _InstallProgress, value); }


      private bool _IsDropTargetActive;

      /// <summary>Whether a file being dragged over the window would be installed.</summary>
      public bool IsDropTargetActive { get => _IsDropTargetActive; set => SetField(ref _IsDropTargetActive, value); }

      /// <summary>Cancels the installation in progress.</summary>
      private CancellationTokenSource? installCancellation;

      public RelayCommand InstallFromZipCommand { get; }
      public RelayCommand CancelInstallCommand { get; }
      public RelayCommand RescanCommand { get; }
      public RelayCommand StopAllCommand { get; }
      public RelayCommand ClearExitedCommand { get; }
      public RelayCommand OpenRootFolderCommand { get; }
      public RelayCommand StartWorkerCommand { get; }
      public RelayCommand UninstallCommand { get; }
      public RelayCommand OpenInstallationFolderCommand { get; }
      public RelayCommand StopWorkerCommand { get; }
      public RelayCommand RestartWorkerCommand { get; }
      public RelayCommand KillWorkerCommand { get; }
      public RelayCommand StartAgainCommand { get; }
      public RelayCommand StartCopyCommand { get; }
      public RelayCommand DismissWorkerCommand { get; }
      public RelayCommand OpenLogFileCommand { get; }
      public RelayCommand OpenLogFolderCommand { get; }
      public RelayCommand OpenSwaggerCommand { get; }
      public RelayCommand CopyAddressCommand { get; }
      public RelayCommand CopyCommandLineCommand { get; }

      public LocalInferenceViewModel(
         LocalInferenceManager manager,
         LocalInferenceSettings settings,
         ILocalInferenceUserInterface ui,
         ILogger<LocalInferenceViewModel> logger)
      {
         this.manager = manager;
         this.settings = settings;
         this.ui = ui;
         this.logger = logger;

         // Commands without a parameter act on the tab. Those with one act on the given tree item,
         // or on the selected item when none is given.
         InstallFromZipCommand = new(_ => Run(InstallFromPickedZipAsync), _ => !IsInstalling);
         CancelInstallCommand = new(_ => installCancellation?.Cancel(), _ => IsInstalling);
         RescanCommand = new(_ => Run(RescanAsync), _ => !IsInstalling);
         StopAllCommand = new(_ => Run(StopAllAsync), _ => AllWorkers.Any(w => w.IsRunning));
         ClearExitedCommand = new(_ => ClearExited(), _ => AllWorkers.Any(w => w.IsExited));
         OpenRootFolderCommand = new(_ => OpenFolder(manager.RootFolder));
         StartWorkerCommand = new(p => Run(() => StartWorkerAsync(Node(p))), p => InstalledNodes.Any());
         UninstallCommand = new(p => Run(() => UninstallAsync(Node(p))), p => Node(p)?.IsInstalled == true && !IsInstalling);
         OpenInstallationFolderCommand = new(p => OpenFolder(Node(p)?.Installation.InstallFolder), p => Node(p) != null);
         StopWorkerCommand = new(p => Run(() => StopAsync(Worker(p))), p => Worker(p)?.IsRunning == true);
         // Restarting and opening the address both require the worker to have finished starting.
         RestartWorkerCommand = new(p => Run(() => RestartAsync(Worker(p))), p => Worker(p) is { IsRunning: true, IsStarting: false });
         KillWorkerCommand = new(p => Run(() => KillAsync(Worker(p))), p => Worker(p)?.IsRunning == true);
         StartAgainCommand = new(p => Run(() => StartAgainAsync(Worker(p))), p => Worker(p)?.IsExited == true);
         StartCopyCommand = new(p => Run(() => StartCopyAsync(Worker(p))), p => Worker(p) != null);
         DismissWorkerCommand = new(p => Dismiss(Worker(p)), p => Worker(p)?.IsExited == true);
         OpenLogFileCommand = new(p => OpenFile(Worker(p)?.LogFile), p => Worker(p)?.LogFile != null);
         OpenLogFolderCommand = new(p => OpenFolder(Worker(p)?.Worker.LogFolder), p => Worker(p) != null);
         OpenSwaggerCommand = new(p => OpenUrl(Worker(p)), p => Worker(p) is { IsRunning: true, IsStarting: false });
         CopyAddressCommand = new(p => Copy(Worker(p)?.Address), p => Worker(p) != null);
         CopyCommandLineCommand = new(p => Copy(Worker(p)?.CommandLine), p => Worker(p) != null);

         // Manager events can be raised on background threads, so the tree is only touched after
         // posting to the UI thread. State changes need only a refresh, while installation and
         // worker changes need a full sync.
         manager.InstallationsChanged += (_, _) => UiThread.Post(Sync);
         manager.WorkersChanged += (_, _) => UiThread.Post(Sync);
         manager.WorkerStateChanged += (_, _) => UiThread.Post(RefreshWorkers);

         Sync();
      }

      /// <summary>
      /// Starts polling workers for readiness and exit. Only while the tab is shown: the
      /// tab can stay alive when the user switches away, and readiness probes of workers
      /// that are not running would be pointless load.
      /// </summary>
      public void Activate() {
         Sync();
         if (refreshTimer == null) {
            // With no running application, as when the view model is used outside WPF, no timer is
            // created and polling stays off.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null) {
               refreshTimer = new DispatcherTimer(RefreshInterval, DispatcherPriority.Background,
                  (_, _) => RefreshWorkers(), dispatcher);
            }
         }
         refreshTimer?.Start();
      }

      public void Deactivate() => refreshTimer?.Stop();

      public override void Dispose() {
         refreshTimer?.Stop();
         // Cancelling here stops an installation still in progress when the tab is disposed.
         installCancellation?.Cancel();
         base.Dispose();
      }

      /// <summary>
      /// Installs the given zip files one after another, under their own name and each
      /// replacing an installation made from the same file before.
      /// </summary>
      public async Task InstallFromZipFilesAsync(IEnumerable<string> zipFiles) {
         // The input is copied once, so a lazy sequence is enumerated only a single time, before
         // any installation starts.
         foreach (string zipFile in zipFiles.ToList()) {
            if (!await InstallFromZipAsync(zipFile)) {
               // Cancelled: the remaining files are not installed either.
               return;
            }
         }
      }

      /// <summary>
      /// Installs files dropped onto the window one after another, in the background.
      /// </summary>
      public void InstallDroppedFiles(IEnumerable<string> zipFiles) {
         // The list is materialised now, so the background run does not depend on the caller's
         // sequence afterwards.
         List<string> files = zipFiles.ToList();
         logger.LogInformation("User action: dropped {Count} file(s) to install", files.Count);
         Run(() => InstallFromZipFilesAsync(files));
      }

      /// <summary>Whether these files could be installed: none are being installed yet, and
      /// every one of them is a zip file.</summary>
      public bool CanInstallFiles(IEnumerable<string> files) =>
         !IsInstalling && files.Any() && files.All(f => string.Equals(Path.GetExtension(f), ".zip", StringComparison.OrdinalIgnoreCase));

      private async Task InstallFromPickedZipAsync() {
         var zipFile = ui.PickZipFile();
         if (zipFile == null) {
            return;
         }
         await InstallFromZipAsync(zipFile);
      }

      /// <summary>
      /// Installs one worker zip file, proposing the replacement of an installation made from
      /// that same file before. Returns false if the installation was cancelled, so that
      /// installing several files can stop; true otherwise, including failures which
      /// are reported to the user.
      /// </summary>
      private async Task<bool> InstallFromZipAsync(string zipFile) {
         // Returning false here also ends a multi-file installation, just as a cancellation does.
         // A second installation would replace folders under the same root while the first is
         // still running.
         if (IsInstalling) {
            return false;
         }
         logger.LogInformation("User action: install local worker from '{ZipFile}'", zipFile);

         IsInstalling = true;
         InstallingText = $"Installing {Path.GetFileName(zipFile)}…";
         InstallProgress = 0;
         installCancellation = new CancellationTokenSource();
         // The manager reports a fraction, which becomes a percentage here. For example, 0.35
         // shows as 35.
         var progress = new Progress<double>(fraction => InstallProgress = fraction * 100);
         try {
            LocalWorkerInstallation installation;
            try {
               // When the first attempt does not replace, an InvalidOperationException is read as
               // "already installed", and its message forms the first part of the question.
               installation = await manager.InstallWorkerAsync(zipFile, replaceExisting: false, progress, installCancellation.Token);
            } catch (InvalidOperationException alreadyInstalled) {
               if (!await ui.ConfirmAsync("Already installed", alreadyInstalled.Message +
                     ".\n\nReplace the installed files with the ones in " + Path.GetFileName(zipFile) + "?", "Replace")) {
                  // Declining to replace is not a cancellation, so the remaining files of a batch
                  // still get installed.
                  return true;
               }
               InstallingText = $"Replacing with {Path.GetFileName(zipFile)}…";
               InstallProgress = 0;
               installation = await manager.InstallWorkerAsync(zipFile, replaceExisting: true, progress, installCancellation.Token);
            }
            // Sync first, so that the node for a newly added installation exists before it is
            // looked up for selection.
            Sync();
            var node = Installations.FirstOrDefault(n => n.Id == installation.Id);
            if (node != null) {
               SelectedItem = node;
            }
            return true;
         } catch (OperationCanceledException) {
            logger.LogInformation("Installation of '{ZipFile}' was cancelled", zipFile);
            return false;
         } catch (Exception e) when (e is InvalidDataException or IOException or UnauthorizedAccessException) {
            await ui.ShowErrorAsync("Installation failed", Path.GetFileName(zipFile) + " could not be installed.\n\n" + e.Message);
            return true;
         } finally {
            // This runs on every path, including a declined replacement, so that the install
            // commands are always enabled again afterwards.
            installCancellation.Dispose();
            installCancellation = null;
            IsInstalling = false;
            InstallingText = "";
         }
      }

      /// <summary>Looks for installations dropped into the root folder from outside.</summary>
      private async Task RescanAsync() {
         logger.LogInformation("User action: rescan local worker installations");
         await Task.Run(manager.ScanInstallations);
         Sync();
      }

      /// <summary>Removes an installation's folders after confirmation.</summary>
      private async Task UninstallAsync(LocalWorkerInstallationNodeViewModel? node) {
         if (node is not { IsInstalled: true }) {
            return;
         }
         // Folders used by a running worker are never deleted; the user is told which workers must
         // stop first.
         if (node.RunningCount > 0) {
            await ui.ShowErrorAsync("Cannot remove", node.Title + " is in use by " +
               string.Join(", ", node.RunningWorkers.Select(w => w.Name)) + ". Stop them first.");
            return;
         }
         if (!await ui.ConfirmAsync("Remove " + node.Title + "?",
               $"Deletes the folder {node.Installation.InstallFolder} ({node.SizeText}). This cannot be undone.", "Remove", destructive: true)) {
            return;
         }
         logger.LogInformation("User action: uninstall {Installation}", node.Installation);
         try {
            // The installation is copied into a local so that the background task uses the one
            // that was confirmed, even if a sync replaces the node's installation meanwhile.
            var installation = node.Installation;
            await Task.Run(() => manager.UninstallWorker(installation));
         } catch (Exception e) when (e is InvalidOperationException or IOException or UnauthorizedAccessException or ArgumentException) {
            await ui.ShowErrorAsync("Removal failed", node.Title + " could not be removed.\n\n" + e.Message);
            return;
         }
         // Exited workers of this installation are gone from disk too: they are history.
         foreach (LocalWorkerViewModel worker in node.Workers.Where(w => w.IsExited).ToList()) {
            Remove(worker);
         }
         Sync();
      }

      /// <summary>
      /// Starts a new worker. With <paramref name="copyFrom"/>, the dialog is prefilled with
      /// its arguments and its installation is the one preselected; otherwise the given
      /// node's or the selected item's installation is.
      /// </summary>
      private async Task StartWorkerAsync(LocalWorkerInstallationNodeViewModel? node, LocalWorkerViewModel? copyFrom = null) {
         // A snapshot of the installations offered in the dialog, taken before it opens.
         List<LocalWorkerInstallation> installations = InstalledNodes.Select(n => n.Installation).ToList();
         if (installations.Count == 0) {
            await ui.ShowErrorAsync("No installed workers", "Install a worker from a zip file first.");
            return;
         }
         // The preselection is chosen in this order: the copied worker, then the given node, then
         // the selected worker, then the selected installation.
         LocalWorkerInstallation? preselect = copyFrom?.Installation ?? node?.Installation ?? SelectedWorker?.Installation ?? SelectedInstallation?.Installation;
         var dialog = new StartLocalWorkerViewModel(installations, preselect, manager.Definitions, settings,
            manager.LogsFolder, NextFreePort(), ui.PickFolder);
         if (copyFrom != null) {
            dialog.Prefill(copyFrom.UserArguments);
         }
         // A dialog that was accepted but is incomplete starts nothing.
         if (!await ui.ShowStartWorkerDialogAsync(dialog) || !dialog.CanStart || dialog.SelectedInstallation == null) {
            return;
         }
         await StartAndReportAsync(dialog.SelectedInstallation.Installation, dialog.BuildOptions());
      }

      /// <summary>Starts a new worker prefilled from an existing one.</summary>
      private Task StartCopyAsync(LocalWorkerViewModel? worker) =>
         worker != null ? StartWorkerAsync(node: null, worker) : Task.CompletedTask;

      /// <summary>Starts an exited worker again with its arguments and name.</summary>
      private async Task StartAgainAsync(LocalWorkerViewModel? worker) {
         if (worker is not { IsExited: true }) {
            return;
         }
         logger.LogInformation("User action: start worker '{Name}' again", worker.Name);
         // The old view is removed first, so that the process started next is shown as the only
         // entry under this name.
         Remove(worker);
         await StartAndReportAsync(worker.Installation,
            new LocalWorkerStartOptions { Arguments = worker.UserArguments, Name = worker.Name });
      }

      /// <summary>Stops a worker and starts the same channel again on the same port.</summary>
      private async Task RestartAsync(LocalWorkerViewModel? worker) {
         if (worker is not { IsRunning: true }) {
            return;
         }
         logger.LogInformation("User action: restart worker '{Name}'", worker.Name);
         // The options are captured before the stop and the removal, while the worker's arguments,
         // name and port are still at hand.
         var options = new LocalWorkerStartOptions {
            Arguments = worker.Worker.Arguments,
            Name = worker.Name,
            Port = worker.Port
         };
         // Stop before starting again, so that the port in the options has been released for the
         // new process.
         await manager.StopWorkerAsync(worker.Worker);
         Remove(worker);
         await StartAndReportAsync(worker.Installation, options);
      }

      /// <summary>Stops a running worker and refreshes the statuses.</summary>
      private async Task StopAsync(LocalWorkerViewModel? worker) {
         if (worker is not { IsRunning: true }) {
            return;
         }
         logger.LogInformation("User action: stop worker '{Name}'", worker.Name);
         await manager.StopWorkerAsync(worker.Worker);
         RefreshWorkers();
      }

      /// <summary>Confirms once more: it terminates without shutting down.</summary>
      private async Task KillAsync(LocalWorkerViewModel? worker) {
         if (worker is not { IsRunning: true }) {
            return;
         }
         if (!await ui.ConfirmAsync("Kill " + worker.Name + "?",
               "The process is terminated at once, without shutting down. Use Stop to let it shut down.", "Kill", destructive: true)) {
            return;
         }
         logger.LogInformation("User action: kill worker '{Name}'", worker.Name);
         worker.Worker.Kill();
      }

      private async Task StopAllAsync() {
         int running = AllWorkers.Count(w => w.IsRunning);
         if (running == 0) {
            return;
         }
         if (!await ui.ConfirmAsync("Stop all workers?",
               $"Stops {running} running worker(s). Workers that do not stop within {settings.StopTimeout.TotalSeconds:0} s are terminated.",
               "Stop all")) {
            return;
         }
         logger.LogInformation("User action: stop all {Count} local workers", running);
         await manager.StopAllWorkersAsync();
         RefreshWorkers();
      }

      /// <summary>A single worker's Remove entry: only exited workers, and their installation once empty.</summary>
      private void Dismiss(LocalWorkerViewModel? worker) {
         // Only exited workers are dismissed. The sync that follows drops their installation's
         // node if it is uninstalled and now empty.
         if (worker is { IsExited: true }) {
            Remove(worker);
            Sync();
         }
      }

      private void ClearExited() {
         // The exited workers are listed first, because removing while enumerating the nodes'
         // collections would throw.
         foreach (LocalWorkerViewModel worker in AllWorkers.Where(w => w.IsExited).ToList()) {
            Remove(worker);
         }
         Sync();
      }

      /// <summary>Removes a worker's view from the nodes shown here. The installation folder
      /// and the worker's record in the manager are kept: removing an installation is a
      /// separate, explicit step.</summary>
      private void Remove(LocalWorkerViewModel worker) {
         // The lock is shared with sync and refresh, so that a worker is never removed from a node
         // while they enumerate the nodes.
         lock (treeLock) {
            // A worker not found in any node has already been removed, so the call does nothing.
            LocalWorkerInstallationNodeViewModel? node = Installations.FirstOrDefault(n => n.Workers.Contains(worker));
            if (node == null) {
               return;
            }
            // The selection moves to the parent node, so it never points at a worker that has been
            // removed.
            if (SelectedItem == worker) {
               SelectedItem = node;
            }
            node.Workers.Remove(worker);
            // An uninstalled installation disappears with its last worker; one that is still
            // there stays visible as "installed" until its folder itself is removed.
         }
      }

      internal void Sync() {
         lock (treeLock) {
            SyncLocked();
         }
      }

      private void SyncLocked() {
         // ToDictionary throws if two definitions share a worker type. Installations whose type is
         // not found get a null definition.
         var definitions = manager.Definitions.ToDictionary(d => d.WorkerType, StringComparer.Ordinal);
         ILocalWorkerDefinition? Definition(LocalWorkerInstallation i) => definitions.GetValueOrDefault(i.WorkerType);

         // Installations: one node each, in place.
         IReadOnlyList<LocalWorkerInstallation> installations = manager.Installations;
         foreach (LocalWorkerInstallation installation in installations) {
            // An existing node is updated in place rather than replaced, so that its selection,
            // expansion and workers survive a sync.
            var node = Installations.FirstOrDefault(n => n.Id == installation.Id);
            if (node != null) {
               node.Installation = installation;
               node.IsInstalled = true;
            } else {
               Installations.Add(new LocalWorkerInstallationNodeViewModel(installation, Definition(installation), true));
            }
         }

         // Processes not shown yet: one view each, under their installation's node.
         var known = AllWorkers.Select(w => w.Worker).ToHashSet();
         foreach (LocalWorkerProcess process in manager.Workers.Where(p => !known.Contains(p))) {
            var node = Installations.FirstOrDefault(n => n.Id == process.Installation.Id)
               ?? AddNode(new LocalWorkerInstallationNodeViewModel(process.Installation, Definition(process.Installation), false));
            var worker = new LocalWorkerViewModel(process, Definition(process.Installation), settings);
            node.Workers.Add(worker);
            node.IsExpanded = true;
            if (selectNextNewWorker) {
               selectNextNewWorker = false;
               SelectedItem = worker;
            }
         }

         // Installations uninstalled since: keep their processes, drop the node once it has none.
         foreach (LocalWorkerInstallationNodeViewModel node in Installations.ToList()) {
            if (installations.Any(i => i.Id == node.Id)) {
               continue;
            }
            // A node whose installation has gone stays visible while it still lists workers, and
            // is removed once it has none.
            node.IsInstalled = false;
            if (!node.HasWorkers) {
               // The selection is cleared before the node is removed, so SelectedItem never points
               // at a node that is no longer in the tree.
               if (SelectedItem == node) {
                  SelectedItem = null;
               }
               Installations.Remove(node);
            }
         }

         // Keep worker types alphabetical, newest version first.
         SortInstallations();
         RefreshWorkers();
         OnPropertyChanged(nameof(HasInstallations));
      }

      private LocalWorkerInstallationNodeViewModel AddNode(LocalWorkerInstallationNodeViewModel node) {
         Installations.Add(node);
         return node;
      }

      private void SortInstallations() {
         // Sorting is by worker type, ordinal, then by version from newest to oldest, then by id
         // ignoring case, so that the order is total.
         var ordered = Installations.OrderBy(n => n.Installation.WorkerType, StringComparer.Ordinal)
            .ThenByDescending(n => n.Installation.Version)
            .ThenBy(n => n.Id, StringComparer.OrdinalIgnoreCase).ToList();
         // Nodes are moved in place instead of clearing the collection, which would reset the
         // selection and expansion in the view. Once position i is filled, every earlier position
         // already holds its final node. For example, [B, A] becomes [A, B] with one move.
         for (int i = 0; i < ordered.Count; i++) {
            int current = Installations.IndexOf(ordered[i]);
            if (current != i) {
               Installations.Move(current, i);
            }
         }
      }


      /// <summary>Refreshes statuses, ports and elapsed times; runs every second.</summary>
      private void RefreshWorkers() {
         lock (treeLock) {
            foreach (LocalWorkerInstallationNodeViewModel node in Installations) {
               foreach (LocalWorkerViewModel worker in node.Workers) {
                  worker.Refresh();
               }
               node.Refresh();
            }
            // The summary counts the reserved ports, whether or not they fall inside the
            // configured range.
            var reserved = manager.ReservedPorts;
            PortSummary = $"Ports {settings.FirstPort}–{settings.LastPort} · {reserved.Count} in use";
         }
         InvalidateCommands();
      }

      /// <summary>Re-checks command availability; safe from background threads.</summary>
      private static void InvalidateCommands() {
         var dispatcher = Application.Current?.Dispatcher;
         // This does nothing off the UI thread. The next refresh or command run on the UI thread
         // re-queries availability instead.
         if (dispatcher != null && dispatcher.CheckAccess()) {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
         }
      }

      /// <summary>The lowest port of the range that no worker has reserved.</summary>
      private int? NextFreePort() {
         var reserved = manager.ReservedPorts.ToHashSet();
         // The first gap in the range is used. With ports 5000 to 5002 and 5000 reserved, the
         // result is 5001; with all three reserved, it is null.
         for (int port = settings.FirstPort; port <= settings.LastPort; port++) {
            if (!reserved.Contains(port)) {
               return port;
            }
         }
         return null;
      }

      /// <summary>The installation node a command targets, given or selected.</summary>
      private LocalWorkerInstallationNodeViewModel? Node(object? parameter) =>
         parameter as LocalWorkerInstallationNodeViewModel ?? SelectedInstallation;

      /// <summary>The worker a command targets, given or selected.</summary>
      private LocalWorkerViewModel? Worker(object? parameter) =>
         parameter as LocalWorkerViewModel ?? SelectedWorker;

      private void OpenFolder(string? folder) {
         if (string.IsNullOrEmpty(folder)) {
            return;
         }
         // The folder is created first, so that opening a log or root folder that has not been
         // written to yet still works.
         Directory.CreateDirectory(folder);
         ui.Open(folder);
      }

      private void OpenFile(string? file) {
         // A log file that is named but not yet on disk is not opened.
         if (!string.IsNullOrEmpty(file) && File.Exists(file)) {
            ui.Open(file);
         }
      }

      private void OpenUrl(LocalWorkerViewModel? worker) {
         if (worker != null) {
            ui.Open(worker.Worker.BaseAddress.ToString());
         }
      }

      private void Copy(string? text) {
         if (!string.IsNullOrEmpty(text)) {
            ui.CopyToClipboard(text);
         }
      }

      /// <summary>Runs a command body, logging any failure and showing it to the user.</summary>
      private async void Run(Func<Task> action) {
         try {
            await action();
         } catch (Exception e) {
            logger.LogError(e, "Local inference action failed");
            // A failure in showing the error must not escape either, for the same reason.
            try {
               await ui.ShowErrorAsync("Something went wrong", e.Message);
            } catch (Exception userError) {
               logger.LogError(userError, "Failed to show the error");
            }
         } finally {
            // This runs after success and after failure alike, because the command's availability
            // usually changed with the action.
            InvalidateCommands();
         }
      }
   }
}
