using Mibevex.SunWin.Logic.LocalInference;

namespace Mibevex.SunWin.Logic.ViewModel
{
   /// <summary>One launch of a worker in the local inference tree.</summary>
   public sealed class LocalWorkerViewModel : LocalInferenceTreeItemViewModel
   {
      private readonly ILocalWorkerDefinition? definition;
      private readonly LocalInferenceSettings settings;

      public LocalWorkerViewModel(LocalWorkerProcess worker, ILocalWorkerDefinition? definition, LocalInferenceSettings settings) {
         Worker = worker;
         this.definition = definition;
         this.settings = settings;
         Refresh();
      }

      public LocalWorkerProcess Worker { get; }

      public LocalWorkerInstallation Installation => Worker.Installation;

      public string Name => Worker.Name;

      public int Port => Worker.Port;

      /// <summary>The options the user chose, for starting it again or a copy.</summary>
      public WorkerArguments UserArguments => Worker.UserArguments;

      public string Address => Worker.BaseAddress.ToString();

      public string CommandLine => Worker.CommandLine;

      public string TypeName => definition?.DisplayName ?? Installation.WorkerType;

      private LocalWorkerState _State;

      public LocalWorkerState State { get => _State; private set => SetField(ref _State, value); }

      private string? _LogFile;

      public string? LogFile { get => _LogFile; private set => SetField(ref _LogFile, value); }

      private string _StatusText = "";

      /// <summary>The state, how long it has lasted and what the latest probe said.</summary>
      public string StatusText { get => _StatusText; private set => SetField(ref _StatusText, value); }

      private string _Description = "";

      /// <summary>What the worker says about itself and its model.</summary>
      public string Description { get => _Description; private set => SetField(ref _Description, value); }

      public bool IsRunning => Worker.IsRunning;

      public bool IsStarting => State is LocalWorkerState.Created or LocalWorkerState.Starting;

      public bool IsExited => State is LocalWorkerState.Stopped or LocalWorkerState.Crashed;

      /// <summary>Reads the worker's state again; runs every second while the tab is shown.</summary>
      public void Refresh() {
         State = Worker.State;
         LogFile = Worker.LogFile;
         LocalWorkerProbeResult? probe = Worker.LastProbe;
         Description = probe?.Description ?? probe?.Error ?? "";
         StatusText = State switch {
            LocalWorkerState.Starting => $"Starting for {Elapsed(DateTime.Now - Worker.StartedAt)}",
            LocalWorkerState.Stopping => $"Stopping; terminated after {settings.StopTimeout.TotalSeconds:0} s",
            LocalWorkerState.Stopped or LocalWorkerState.Crashed =>
               $"{State} with exit code {Worker.ExitCode} after {Elapsed((Worker.ExitedAt ?? DateTime.Now) - Worker.StartedAt)}",
            LocalWorkerState.NotResponding or LocalWorkerState.Unhealthy => $"{State}: {probe?.Error ?? probe?.Description}",
            _ => $"{State} for {Elapsed(DateTime.Now - Worker.StartedAt)}"
         };
         OnPropertyChanged(nameof(IsRunning));
         OnPropertyChanged(nameof(IsStarting));
         OnPropertyChanged(nameof(IsExited));
      }

      private static string Elapsed(TimeSpan elapsed) =>
         elapsed.TotalHours >= 1 ? $"{(int)elapsed.TotalHours}:{elapsed:mm\\:ss}" : elapsed.ToString("mm\\:ss");
   }
}
