using System.Collections.ObjectModel;
using System.IO;
using Mibevex.SunWin.Logic.LocalInference;

namespace Mibevex.SunWin.Logic.ViewModel
{
   /// <summary>An installation in the local inference tree, with the workers started from it.</summary>
   public sealed class LocalWorkerInstallationNodeViewModel : LocalInferenceTreeItemViewModel
   {
      private readonly ILocalWorkerDefinition? definition;

      public LocalWorkerInstallationNodeViewModel(LocalWorkerInstallation installation, ILocalWorkerDefinition? definition, bool isInstalled) {
         this.definition = definition;
         _Installation = installation;
         _IsInstalled = isInstalled;
         _SizeText = FolderSize(installation.InstallFolder);
         Workers.CollectionChanged += (_, _) => Refresh();
      }

      public string Id => Installation.Id;

      private LocalWorkerInstallation _Installation;

      public LocalWorkerInstallation Installation {
         get => _Installation;
         set {
            if (SetField(ref _Installation, value)) {
               SizeText = FolderSize(value.InstallFolder);
               OnPropertyChanged(nameof(Title));
            }
         }
      }

      private bool _IsInstalled;

      /// <summary>False once the folder was removed while workers of it are still listed.</summary>
      public bool IsInstalled {
         get => _IsInstalled;
         set {
            if (SetField(ref _IsInstalled, value)) {
               OnPropertyChanged(nameof(Title));
            }
         }
      }

      private bool _IsExpanded;

      public bool IsExpanded { get => _IsExpanded; set => SetField(ref _IsExpanded, value); }

      public ObservableCollection<LocalWorkerViewModel> Workers { get; } = [];

      public bool HasWorkers => Workers.Count > 0;

      public int RunningCount => Workers.Count(w => w.IsRunning);

      public IEnumerable<LocalWorkerViewModel> RunningWorkers => Workers.Where(w => w.IsRunning);

      public string Title {
         get {
            string title = $"{definition?.DisplayName ?? Installation.WorkerType} {Installation.Version}";
            if (Installation.ProductVersion != null) {
               title += $" ({Installation.ProductVersion})";
            }
            return IsInstalled ? title : title + " (removed)";
         }
      }

      private string _SizeText;

      /// <summary>The size of the installation folder on disk.</summary>
      public string SizeText { get => _SizeText; private set => SetField(ref _SizeText, value); }

      public void Refresh() {
         OnPropertyChanged(nameof(HasWorkers));
         OnPropertyChanged(nameof(RunningCount));
      }

      private static string FolderSize(string folder) {
         if (!Directory.Exists(folder)) {
            return "";
         }
         long bytes = new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
         return bytes >= 1024 * 1024 * 1024 ? $"{bytes / (1024.0 * 1024 * 1024):0.0} GB" : $"{bytes / (1024.0 * 1024):0.0} MB";
      }
   }
}
