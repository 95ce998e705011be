/*
 * Wraps one speech command, triggered by a recorded audio clip, whose action inserts text, so the
 * command can be edited in a list. The constructor extracts the clip, its id and the action text,
 * keeps the original text as the saved baseline and reads the clip's duration once. The editable
 * Text is compared with that baseline to report HasChanges. CreateUpdatedCommand builds a new
 * command from the edited text, optionally with replacement audio under the same id. The playback
 * and recording flags have internal setters and are only stored here.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Model;
using NAudio.Wave;
using System.IO;

namespace Mibevex.SunWin.Logic.ViewModel;

public sealed class AcousticPronunciationItemViewModel : ViewModelBase
{
    private readonly byte[] audioBytes;
    private readonly string savedText;
    private string text;
    private bool isPlaying;
    private bool isPaused;
    private bool isRecording;

    public SpeechCommand SpeechCommand { get; }
    public UserGlobalSpeechCommandsWithInfo Collection { get; }
    public Guid AudioId { get; }
    /// <summary>
    /// Editing is allowed only when the owning collection grants write access.
    /// </summary>
    public bool IsReadOnly => !Collection.Information.HasWriteAccess;
    public string CommandName => SpeechCommand.Name;
    public string Duration { get; }

    public string Text
    {
        get => text;
        set
        {
            // HasChanges is derived from Text, so its notification is raised only when SetField
            // reports that the value changed.
            if (SetField(ref text, value))
            {
                OnPropertyChanged(nameof(HasChanges));
            }
        }
    }

    /// <summary>
    /// The comparison is ordinal, so a difference in case or whitespace alone counts as a change,
    /// even though CreateUpdatedCommand trims the text.
    /// </summary>
    public bool HasChanges => !string.Equals(Text, savedText, StringComparison.Ordinal);

    public bool IsPlaying
    {
        get => isPlaying;
        internal set => SetField(ref isPlaying, value);
    }

    public bool IsPaused
    {
        get => isPaused;
        internal set => SetField(ref isPaused, value);
    }

    public bool IsRecording
    {
        get => isRecording;
        internal set => SetField(ref isRecording, value);
    }

    public AcousticPronunciationItemViewModel(SpeechCommand speechCommand, UserGlobalSpeechCommandsWithInfo collection)
    {
        if (!speechCommand.TryGetSimpleAcousticPronunciation(out var audio, out var audioId, out var action))
        {
            // Commands that are not a simple acoustic pronunciation are rejected before any
            // property is set.
            throw new ArgumentException("The speech command is not an acoustic pronunciation command.", nameof(speechCommand));
        }

        SpeechCommand = speechCommand;
        Collection = collection;
        AudioId = audioId;
        audioBytes = audio;
        savedText = action.Text;
        text = savedText;
        Duration = ReadDuration(audio);
    }

    public byte[] GetAudio()
    {
        // This returns the stored array itself, so a caller that writes to it alters this item's
        // audio.
        return audioBytes;
    }

    public SpeechCommand CreateUpdatedCommand(byte[]? replacementAudio = null)
    {
        // The new command always has exactly one trigger and one trimmed text action. Flags and
        // the description are copied from the current command, and the application list is copied
        // into a new list.
        return new SpeechCommand
        {
            Name = Text.Trim(),
            Description = SpeechCommand.Description,
            IsEnabled = SpeechCommand.IsEnabled,
            IsFullWord = SpeechCommand.IsFullWord,
            IsTriggerIsolated = SpeechCommand.IsTriggerIsolated,
            TriggerOnlyInApplications = SpeechCommand.TriggerOnlyInApplications.ToList(),
            Triggers = [replacementAudio == null
                ? SpeechCommand.Triggers[0]
                : AcousticPronunciationTrigger.Serialize(replacementAudio, AudioId)
            ],
            Actions =
            [
                new ActionText
                {
                    Text = Text.Trim()
                }
            ]
        };
    }

    private static string ReadDuration(byte[] audioBytes)
    {
        try
        {
            using var stream = new MemoryStream(audioBytes);
            using var wave = new WaveFileReader(stream);
            var duration = wave.TotalTime;
            // Example: 75 seconds gives "1:15", and 3725 seconds gives "1:02:05".
            return duration.TotalHours >= 1
                ? duration.ToString(@"h\:mm\:ss")
                : duration.ToString(@"m\:ss");
        }
        catch
        {
            // Any failure while reading the WAV data, such as bytes that are not a WAV file, shows
            // a dash instead of failing construction.
            return "—";
        }
    }

}
