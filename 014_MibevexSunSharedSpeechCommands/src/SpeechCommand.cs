/*
 * Bindable speech command whose setters route through the base SetField. It holds triggers (text,
 * regex or audio JSON), actions and optional application filters. Application scoping hands each
 * filter to ApplicationWindowInfo.Matches, and GetApplicationScopeKey turns the same filters into
 * a key that ignores order and case. TryGetSimpleAcousticPronunciation recognizes the
 * one-audio-trigger, one-ActionText shape through AcousticPronunciationTrigger.TryGetAudio. The
 * Name and Triggers getters fill themselves from other state on read.
 */
using Mibevex.Sun.Shared.Logic;

namespace Mibevex.Sun.Shared.SpeechCommands;

public class SpeechCommand : BaseNotifyPropertyChanged
{
    private string _Name = "";
    public string Name
    {
        get
        {
            // On read, an empty or whitespace name is replaced by the first trigger and written to
            // the field directly, bypassing SetField. For an audio trigger, that name is the whole
            // JSON string.
            if (string.IsNullOrWhiteSpace(_Name) && Triggers.Count > 0)
            {
                _Name = Triggers.First();
            }
            return _Name;
        }
        set => SetField(ref _Name, value);
    }
    private string _Description = "";
    public string Description
    {
        get => _Description;
        set => SetField(ref _Description, value);
    }
    private bool _IsEnabled = true;
    public bool IsEnabled
    {
        get => _IsEnabled;
        set => SetField(ref _IsEnabled, value);
    }
    private bool _IsFullWord = true;
    public bool IsFullWord
    {
        get => _IsFullWord;
        set => SetField(ref _IsFullWord, value);
    }
    private bool _IsTriggerIsolated;
	public bool IsTriggerIsolated
	{
		get => _IsTriggerIsolated;
		set => SetField(ref _IsTriggerIsolated, value);
	}
    private bool _ShowNotificationWhenTriggered;
	public bool ShowNotificationWhenTriggered
	{
		get => _ShowNotificationWhenTriggered;
		set => SetField(ref _ShowNotificationWhenTriggered, value);
    }
    private List<string> _TriggerOnlyInApplications = [];
    public List<string> TriggerOnlyInApplications
    {
        get => _TriggerOnlyInApplications;
        // A null assignment is stored as an empty list, so the getter never returns null.
        set => SetField(ref _TriggerOnlyInApplications, value ?? []);
    }

    /// <summary>
    /// Whether this command has at least one configured application filter.
    /// </summary>
    public bool HasTriggerOnlyInApplicationsFilter()
    {
        return TriggerOnlyInApplications.Any(x => !string.IsNullOrWhiteSpace(x));
    }

    /// <summary>
    /// Whether the application in focus matches any listed application filter.
    /// </summary>
    public bool MatchesTriggerOnlyInApplications(ApplicationWindowInfo? applicationWindow)
    {
        // A command with no non-blank filter returns false here. Callers must check
        // HasTriggerOnlyInApplicationsFilter to tell unscoped commands from non-matching ones.
        if (!HasTriggerOnlyInApplicationsFilter() || applicationWindow == null)
        {
            return false;
        }

        // Blank entries also reach Matches, where an empty normalized filter returns false.
        return TriggerOnlyInApplications.Any(applicationWindow.Matches);
    }

    /// <summary>
    /// Key for training profile context: differs when the application scope differs.
    /// </summary>
    public string GetApplicationScopeKey()
    {
        if (!HasTriggerOnlyInApplicationsFilter())
        {
            return string.Empty;
        }

        // Example: [" Notepad.exe ", "notepad.exe", "CHROME", ""] is trimmed, the blank is
        // dropped, and the rest is lowercased and deduplicated to "chrome|notepad.exe". List order
        // and case therefore do not change the key.
        var normalized = TriggerOnlyInApplications
            .Select(ApplicationWindowInfo.NormalizeFilter)
            .Where(x => x.Length > 0)
            .Select(x => x.ToLowerInvariant())
            .Distinct()
            .OrderBy(x => x, StringComparer.Ordinal);

        return string.Join("|", normalized);
    }
    [Obsolete]
    public string? Trigger
    {
        get => _Trigger;
        set => SetField(ref _Trigger, value);
    }
    private string? _Trigger;

    /// <summary>
    /// text or regex: Any one of these triggers this speech command.
    /// </summary>
    public List<string> Triggers
    {
        get
        {
            // Migrates the obsolete single Trigger: while the list is empty, each read appends
            // Trigger to the backing list in place, without going through SetField.
            if (_Triggers.Count == 0 && (Trigger is not null && Trigger != ""))
            {
                _Triggers.Add(Trigger);
            }
            return _Triggers;
        }
        set => SetField(ref _Triggers, value);
    }
    private List<string> _Triggers = [];

    public List<BaseAction> Actions
    {
        get => _Actions;
        set => SetField(ref _Actions, value);
    }
    private List<BaseAction> _Actions = [];

    public override string ToString()
    {
        var filter = HasTriggerOnlyInApplicationsFilter()
            ? $", {nameof(TriggerOnlyInApplications)}: ['" + string.Join("','", TriggerOnlyInApplications) + "']"
            : "";
        return $"{Name} - Enabled: {IsEnabled}, {nameof(Triggers)}: ['{string.Join("','", Triggers)}']{filter}, {nameof(Actions)}: ['{string.Join("','", Actions)}']";
    }

    /// <summary>
    /// One simple acoustic pronunciation trigger and one text action.
    /// </summary>
    public bool IsSimpleAcousticPronunciationCommand()
    {
        return TryGetSimpleAcousticPronunciation(out _, out _, out _);
    }

    /// <summary>
    /// Extracts audio and paired text for acoustic pronunciation from a simple speech command.
    /// </summary>
    public bool TryGetSimpleAcousticPronunciation(out byte[] audio, out Guid audioId, out ActionText? actionText)
    {
        audio = [];
        audioId = Guid.Empty;
        actionText = null;

        // Only exactly one trigger and one action qualify. On every false return, the out values
        // keep the empty defaults set above.
        if (Triggers.Count != 1 || Actions.Count != 1)
        {
            return false;
        }

        if (Actions[0] is not ActionText textAction)
        {
            return false;
        }

        if (!AcousticPronunciationTrigger.TryGetAudio(Triggers[0], out var trigger) || trigger is null)
        {
            return false;
        }

        // TryGetAudio does not validate base64, so a bad payload throws FormatException here
        // instead of returning false.
        audio = trigger.AudioBytes;
        audioId = trigger.Id;
        actionText = textAction;
        return true;
    }
}
