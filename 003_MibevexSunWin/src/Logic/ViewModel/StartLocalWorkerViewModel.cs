/*
 * Backs the form for starting a local worker from one of the given installations. Guided controls
 * for the model folder, hardware acceleration and log level are offered only where the selected
 * installation's definition names those options, and free rows hold every other option. Every
 * change to a field, a row or the selection runs Update, which revalidates and rebuilds two
 * previews: the options the user set, and what the definition's ApplyManagedArguments adds on top
 * of them. Prefill loads existing arguments for editing, and BuildOptions turns the form into
 * start options once CanStart is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.LocalInference;

namespace Mibevex.SunWin.Logic.ViewModel;

/// <summary>
/// Pairs an installation with its display text; ToString returns that text for list controls that
/// fall back to it.
/// </summary>
public sealed record LocalWorkerInstallationChoice(LocalWorkerInstallation Installation, string Text)
{
	public override string ToString() => Text;
}

/// <summary>An option of the worker the user entered himself.</summary>
public sealed class StartLocalWorkerOptionRow : BaseNotifyPropertyChanged
{
	/// <summary>Including the leading '-' or '--' and without any value or '='.</summary>
	public string Name
	{
		get => _Name;
		// Trimmed, so surrounding spaces do not fail the check in Validate against whitespace
		// inside a name.
		set => SetField(ref _Name, value?.Trim() ?? "", nameof(Name));
	}
	private string _Name = "";

	/// <summary>Empty for an option which is active without a value.</summary>
	public string Value
	{
		get => _Value;
		// Not trimmed; null becomes empty, which BuildArguments writes as a flag.
		set => SetField(ref _Value, value ?? "", nameof(Value));
	}
	private string _Value = "";

	public StartLocalWorkerOptionRow()
	{
	}
}

public sealed class StartLocalWorkerViewModel : BaseNotifyPropertyChanged
{
	/// <summary>
	/// Keyed by worker type with ordinal comparison; ToDictionary throws on two definitions with
	/// the same worker type.
	/// </summary>
	private readonly IReadOnlyDictionary<string, ILocalWorkerDefinition> definitions;
	private readonly LocalInferenceSettings settings;
	private readonly string logsFolder;
	/// <summary>
	/// Called with a dialog title and a starting folder; a null result means nothing was picked.
	/// </summary>
	private readonly System.Func<string, string, string>? pickFolder;

	public StartLocalWorkerViewModel(
		IEnumerable<LocalWorkerInstallation> installations,
		LocalWorkerInstallation? selected,
		IEnumerable<ILocalWorkerDefinition> definitions,
		LocalInferenceSettings settings,
		string logsFolder,
		int? nextFreePort,
		System.Func<string, string, string>? pickFolder)
	{
		this.definitions = definitions.ToDictionary(d => d.WorkerType, StringComparer.Ordinal);
		this.settings = settings;
		this.logsFolder = logsFolder;
		this.pickFolder = pickFolder;
		NextFreePort = nextFreePort;
		Installations = installations.Select(i => new LocalWorkerInstallationChoice(i, Describe(i))).ToList();
		// Prefers the installation with the same Id as the given one, then the first; it stays
		// null when the list is empty. The backing field is set directly, so the setter's side
		// effects wait until the required rows and Update below.
		_SelectedInstallation = Installations.FirstOrDefault(c => selected != null && c.Installation.Id == selected.Id) ?? Installations.FirstOrDefault();
		// Shown as hh:mm:ss, e.g. ten minutes becomes "00:10:00"; BuildOptions sends null while
		// the parsed value still equals the setting.
		_StartupTimeout = FormatTimeSpan(settings.StartupTimeout);
		_SelectedHardwareAcceleration = HardwareAccelerationChoices[0];
		_SelectedLogLevel = LogLevelChoices[0];
		BrowseModelPathCommand = new RelayCommand(_ => BrowseModelPath());
		AddOptionCommand = new RelayCommand(_ => AddOption(new StartLocalWorkerOptionRow()));
		RemoveOptionCommand = new RelayCommand(p => RemoveOption(p as StartLocalWorkerOptionRow), p => p is StartLocalWorkerOptionRow);
		// Required rows need the Definition of the selection above; Update comes last so
		// validation and previews also run when no row is added.
		AddRequiredOptionRows();
		Update();
	}

	/// <summary>The values the guided controls offer. The first one is only used to leave the worker's own default in place.</summary>
	public IReadOnlyList<LocalWorkerOptionChoice> HardwareAccelerationChoices { get; } = new[] { "auto", "cpu", "cuda", "cuda12", "cuda13", "winml", "directml" }
		.Select(v => new LocalWorkerOptionChoice(v, v)).Prepend(new LocalWorkerOptionChoice(null, "Worker default")).ToList();

	/// <summary>
	/// Property initializers run before the constructor body, so index 0, the null-valued "Worker
	/// default", already exists there.
	/// </summary>
	public IReadOnlyList<LocalWorkerOptionChoice> LogLevelChoices { get; } = new[] { "Trace", "Debug", "Information", "Warning", "Error", "Critical", "None" }
		.Select(v => new LocalWorkerOptionChoice(v, v)).Prepend(new LocalWorkerOptionChoice(null, "Worker default")).ToList();

	public IReadOnlyList<LocalWorkerInstallationChoice> Installations { get; }

	public LocalWorkerInstallationChoice? SelectedInstallation
	{
		get => _SelectedInstallation;
		set
		{
			// Captured before the change so that dependent notifications and required rows only
			// follow a switch to another definition.
			var previousDefinition = Definition;
			if (SetField(ref _SelectedInstallation, value, nameof(SelectedInstallation)))
			{
				if (!ReferenceEquals(previousDefinition, Definition))
				{
					OnPropertyChanged(nameof(HasModelPath));
					OnPropertyChanged(nameof(ModelPathHint));
					OnPropertyChanged(nameof(HasLogLevel));
					OnPropertyChanged(nameof(HasHardwareAcceleration));
					OnPropertyChanged(nameof(KnownOptionNames));
					// Only adds rows; rows from the previous worker type stay in place.
					AddRequiredOptionRows();
				}
				Update();
			}
		}
	}
	private LocalWorkerInstallationChoice? _SelectedInstallation;

	/// <summary>
	/// Null both when nothing is selected and when the worker type has no definition; Validate
	/// reports each case.
	/// </summary>
	private ILocalWorkerDefinition? Definition =>
		SelectedInstallation is { } choice && definitions.TryGetValue(choice.Installation.WorkerType, out var definition)
			? definition
			: null;

	private LocalWorkerStartFields? Fields => Definition?.StartFields;

	public bool HasModelPath => Fields?.ModelPathOption != null;
	public string ModelPathHint => Fields?.ModelPathHint ?? "";
	public bool HasLogLevel => Fields?.LogLevelOption != null;
	public bool HasHardwareAcceleration => Fields?.HardwareAccelerationOption != null;

	public string ModelPath
	{
		get => _ModelPath;
		// SetField returns true only on a real change, so Update runs only then; the setters below
		// follow the same pattern.
		set { if (SetField(ref _ModelPath, value ?? "", nameof(ModelPath))) Update(); }
	}
	private string _ModelPath = "";

	public LocalWorkerOptionChoice SelectedHardwareAcceleration
	{
		get => _SelectedHardwareAcceleration;
		// Null falls back to index 0, "Worker default", which sets no option.
		set { if (SetField(ref _SelectedHardwareAcceleration, value ?? HardwareAccelerationChoices[0], nameof(SelectedHardwareAcceleration))) Update(); }
	}
	private LocalWorkerOptionChoice _SelectedHardwareAcceleration;

	public LocalWorkerOptionChoice SelectedLogLevel
	{
		get => _SelectedLogLevel;
		set { if (SetField(ref _SelectedLogLevel, value ?? LogLevelChoices[0], nameof(SelectedLogLevel))) Update(); }
	}
	private LocalWorkerOptionChoice _SelectedLogLevel;

	public string Name
	{
		get => _Name;
		set { if (SetField(ref _Name, value ?? "", nameof(Name))) Update(); }
	}
	private string _Name = "";

	public string Port
	{
		get => _Port;
		// Kept as text; TryParsePort decides whether it is empty, a port or invalid.
		set { if (SetField(ref _Port, value ?? "", nameof(Port))) Update(); }
	}
	private string _Port = "";

	public int? NextFreePort { get; }

	/// <summary>What an empty port means: Sun then just uses the next free one.</summary>
	public string PortHint => NextFreePort is int next ? $"Empty = automatic ({next})" : "Empty = automatic";

	public string NameHint => "Empty = automatic";

	public string StartupTimeout
	{
		get => _StartupTimeout;
		set { if (SetField(ref _StartupTimeout, value ?? "", nameof(StartupTimeout))) Update(); }
	}
	private string _StartupTimeout;

	/// <summary>
	/// Suggestions only; with no definition the list is empty.
	/// </summary>
	public IReadOnlyList<string> KnownOptionNames => Fields?.SuggestedOptions ?? System.Array.Empty<string>();

	/// <summary>Everything which is neither the model folder, the hardware choice nor the log level.</summary>
	public ObservableCollection<StartLocalWorkerOptionRow> ExtraOptions { get; } = new();

	public RelayCommand BrowseModelPathCommand { get; }
	public RelayCommand AddOptionCommand { get; }
	public RelayCommand RemoveOptionCommand { get; }

	public string CommandLinePreview
	{
		get => _CommandLinePreview;
		private set => SetField(ref _CommandLinePreview, value, nameof(CommandLinePreview));
	}
	private string _CommandLinePreview = "";

	/// <summary>Everything a wrapper script has to turn into the worker's own options.</summary>
	public string ManagedCommandLinePreview
	{
		get => _ManagedCommandLinePreview;
		private set => SetField(ref _ManagedCommandLinePreview, value, nameof(ManagedCommandLinePreview));
	}
	private string _ManagedCommandLinePreview = "";

	/// <summary>Empty when the worker can be started.</summary>
	public string ValidationMessage
	{
		get => _ValidationMessage;
		// CanStart is derived from this message, so its change is raised together with it.
		private set { if (SetField(ref _ValidationMessage, value, nameof(ValidationMessage))) OnPropertyChanged(nameof(CanStart)); }
	}
	private string _ValidationMessage = "";

	public bool CanStart => ValidationMessage.Length == 0;

	/// <summary>Fills the form with what is already configured, for "Edit".</summary>
	public void Prefill(WorkerArguments arguments)
	{
		// Take removes each guided option from this new instance, so only the remaining names
		// become free rows.
		var configured = new WorkerArguments(arguments);
		var fields = Fields;
		if (fields != null)
		{
			if (fields.ModelPathOption != null) ModelPath = Take(configured, fields.ModelPathOption) ?? "";
			// Matched ignoring case, e.g. "CUDA" selects "cuda"; an unlisted or missing value
			// selects Worker default.
			if (fields.HardwareAccelerationOption != null) SelectedHardwareAcceleration = Choose(HardwareAccelerationChoices, Take(configured, fields.HardwareAccelerationOption));
			if (fields.LogLevelOption != null) SelectedLogLevel = Choose(LogLevelChoices, Take(configured, fields.LogLevelOption));
		}
		// Clears every row, including required rows added earlier, before the configured options
		// are added.
		foreach (var option in ExtraOptions.ToList()) RemoveOption(option);
		foreach (var name in configured.Names)
			AddOption(new StartLocalWorkerOptionRow { Name = name, Value = configured.Get(name) ?? "" });
		Update();
	}

	public LocalWorkerStartOptions BuildOptions()
	{
		if (!CanStart || SelectedInstallation == null)
			throw new System.InvalidOperationException("The worker cannot be started: " + ValidationMessage);

		// The result is not checked because CanStart already required Validate's timeout check to
		// pass.
		TryParseTimeout(StartupTimeout, out var timeout);
		// Null means the default: a blank name, an empty port, or a timeout equal to the setting
		// (e.g. "00:10:00" against a ten-minute setting) is left to Sun.
		return new LocalWorkerStartOptions
		{
			Arguments = BuildArguments(),
			Name = string.IsNullOrWhiteSpace(Name) ? null : Name.Trim(),
			Port = TryParsePort(Port, out var port) ? port : null,
			StartupTimeout = timeout == settings.StartupTimeout ? null : timeout
		};
	}

	/// <summary>The worker's own options, without the ones Sun fills in itself.</summary>
	private WorkerArguments BuildArguments()
	{
		var arguments = new WorkerArguments();
		var fields = Fields;
		if (fields != null)
		{
			// A relative path is resolved against the current directory; Validate checks the same
			// resolved path.
			if (fields.ModelPathOption != null && !string.IsNullOrWhiteSpace(ModelPath))
				arguments.Set(fields.ModelPathOption, FullPathOrAsIs(ModelPath.Trim()));
			// Worker default has a null Value, so the option is left out and the worker keeps its
			// own default.
			if (fields.HardwareAccelerationOption != null && SelectedHardwareAcceleration.Value is { } hardware)
				arguments.Set(fields.HardwareAccelerationOption, hardware);
			if (fields.LogLevelOption != null && SelectedLogLevel.Value is { } logLevel)
				arguments.Set(fields.LogLevelOption, logLevel);
		}
		// Nameless rows are skipped here; Validate rejects those that carry a value.
		foreach (var row in ExtraOptions.Where(r => r.Name.Length > 0))
		{
			if (row.Value.Length == 0) arguments.SetFlag(row.Name);
			else arguments.Set(row.Name, row.Value);
		}
		return arguments;
	}

	private void Update()
	{
		// Validation always runs first; the previews are still rebuilt while the form is invalid.
		ValidationMessage = Validate();
		if (SelectedInstallation == null || Definition == null)
		{
			CommandLinePreview = "";
			ManagedCommandLinePreview = "";
			return;
		}

		WorkerArguments user;
		// If BuildArguments throws ArgumentException, the preview shows no user options instead of
		// failing the property change.
		try { user = BuildArguments(); } catch (System.ArgumentException) { user = new WorkerArguments(); }
		// A valid typed port wins, then NextFreePort, then the first configured port; invalid text
		// falls through like an empty field. E.g. Port "" with NextFreePort 5002 gives 5002 and an
		// automatic name of the worker type plus "-5002".
		var port = TryParsePort(Port, out var chosen) && chosen is int p ? p : NextFreePort ?? settings.FirstPort;
		var name = string.IsNullOrWhiteSpace(Name) ? $"{Definition.WorkerType}-{port}" : Name.Trim();
		var managed = new WorkerArguments(user);
		// The log folder is the name inside logsFolder, so each worker name gets its own folder.
		Definition.ApplyManagedArguments(managed, new LocalWorkerLaunchContext(name, settings.Host, port, Path.Combine(logsFolder, name)));

		// Only what the wrapper adds is shown, so the line stays readable and copyable.
		var added = new WorkerArguments();
		// Names the user set are skipped even if the managed step changed their values.
		foreach (var maName in managed.Names.Where(n => !user.Contains(n)))
		{
			if (managed.Get(maName) is not { } value) added.SetFlag(maName);
			else added.Set(maName, value);
		}

		// TrimEnd drops the trailing space when there are no user options.
		CommandLinePreview = $"{Definition.ExecutableFileName} {user}".TrimEnd();
		ManagedCommandLinePreview = added.ToString();
	}

	/// <summary>The first reason the worker cannot be started, or nothing.</summary>
	private string Validate()
	{
		// Checks run in this order and the first failure is the one shown.
		if (SelectedInstallation == null) return "Choose an installation.";
		if (Definition == null) return "SunWin does not know the worker type '" + SelectedInstallation.Installation.WorkerType + "'.";

		if (HasModelPath)
		{
			if (string.IsNullOrWhiteSpace(ModelPath)) return "Choose the model folder.";
			if (!Directory.Exists(FullPathOrAsIs(ModelPath.Trim()))) return "The model folder does not exist.";
		}

		// Seeded with the guided options, so a free row naming one of them, in any case, counts as
		// set twice, as do two rows with the same name.
		var known = new HashSet<string>(Definition.StartFields.FieldOptions, StringComparer.OrdinalIgnoreCase);
		foreach (var row in ExtraOptions.Where(r => r.Name.Length > 0 || r.Value.Length > 0))
		{
			if (row.Name.Length == 0) return $"The option with the value '{row.Value}' has no name.";
			if (!row.Name.StartsWith('-') || row.Name.Contains('=') || row.Name.Any(char.IsWhiteSpace))
				return $"'{row.Name}' is not an option name. Option names start with '-' and contain no spaces or '='.";
			if (!known.Add(row.Name)) return $"The option '{row.Name}' is set twice.";
		}

		// Includes guided and free options; a required option that is empty or whitespace counts
		// as missing.
		var arguments = BuildArguments();
		if (Definition.RequiredArguments.Where(r => string.IsNullOrWhiteSpace(arguments.Get(r))).ToArray() is { Length: > 0 } missing)
			return "Set the required option(s): " + string.Join(", ", missing) + ".";

		if (!TryParsePort(Port, out _)) return "The port must be a number from 1 to 65535, or empty for automatic.";
		if (!TryParseTimeout(StartupTimeout, out _)) return "The startup timeout must be a duration such as 00:10:00.";
		return "";
	}

	/// <summary>Adds a row for each required option which is not already offered as a control.</summary>
	private void AddRequiredOptionRows()
	{
		// Skips required options that are guided fields or already rows, comparing without case.
		if (Definition == null) return;
		var fieldOptions = new HashSet<string>(Definition.StartFields.FieldOptions, StringComparer.OrdinalIgnoreCase);
		foreach (var required in Definition.RequiredArguments.Where(r => !fieldOptions.Contains(r) && ExtraOptions.All(o => !string.Equals(o.Name, r, StringComparison.OrdinalIgnoreCase))))
			AddOption(new StartLocalWorkerOptionRow { Name = required });
	}

	private void AddOption(StartLocalWorkerOptionRow row)
	{
		// Edits inside a row then rerun Update; RemoveOption detaches the handler again.
		row.PropertyChanged += OnOptionChanged;
		ExtraOptions.Add(row);
		Update();
	}

	private void RemoveOption(StartLocalWorkerOptionRow? row)
	{
		if (row != null && ExtraOptions.Remove(row))
		{
			row.PropertyChanged -= OnOptionChanged;
			Update();
		}
	}

	private void OnOptionChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => Update();

	private void BrowseModelPath()
	{
		// An existing model path is offered as the starting folder.
		var picked = pickFolder!.Invoke("Choose the model folder", Directory.Exists(ModelPath) ? ModelPath : null!);
		if (picked != null) ModelPath = picked;
	}

	private string Describe(LocalWorkerInstallation installation)
	{
		// Falls back to the raw worker type when no definition is known; the product version is
		// appended in parentheses only when present.
		var type = definitions.TryGetValue(installation.WorkerType, out var definition) ? definition.DisplayName : installation.WorkerType;
		return installation.ProductVersion == null
			? $"{type} {installation.Version}"
			: $"{type} {installation.Version} ({installation.ProductVersion})";
	}

	/// <summary>
	/// Reads and then removes the option, so Prefill does not also turn it into a free row.
	/// </summary>
	private static string? Take(WorkerArguments arguments, string name)
	{
		var value = arguments.Get(name);
		arguments.Remove(name);
		return value;
	}

	/// <summary>
	/// The null-valued entry is never matched, so a null or unknown value yields choices[0].
	/// </summary>
	private static LocalWorkerOptionChoice Choose(IReadOnlyList<LocalWorkerOptionChoice> choices, string? value)
		=> choices.FirstOrDefault(c => c.Value != null && string.Equals(c.Value, value, StringComparison.OrdinalIgnoreCase)) ?? choices[0];

	/// <summary>
	/// Empty text is valid and leaves port null. NumberStyles.None rejects signs and separators
	/// after trimming: "8080" gives 8080, "+80", "0" and "70000" fail.
	/// </summary>
	private static bool TryParsePort(string? text, out int? port)
	{
		port = null;
		if (string.IsNullOrWhiteSpace(text)) return true;
		if (int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var value) && value is >= 1 and <= 65535)
		{
			port = value;
			return true;
		}
		return false;
	}

	private static bool TryParseTimeout(string? text, out System.TimeSpan timeout)
	{
		// Only positive durations pass; "0:00:00" fails, and a bare "10" parses as ten days.
		return System.TimeSpan.TryParse(text!.Trim(), CultureInfo.InvariantCulture, out timeout) && timeout > System.TimeSpan.Zero;
	}

	private static string FormatTimeSpan(System.TimeSpan span) => span.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);

	/// <summary>
	/// Malformed paths come back unchanged, leaving Directory.Exists in Validate to reject them.
	/// </summary>
	private static string FullPathOrAsIs(string path)
	{
		try { return Path.GetFullPath(path); }
		catch (System.Exception e) when (e is System.ArgumentException or System.NotSupportedException or System.IO.PathTooLongException) { return path; }
	}
}
