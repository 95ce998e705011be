using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.ViewModel
{
    /// <summary>
    /// Editor wrapper for a full trigger. It is either an ordinary written trigger or one
    /// <see cref="AcousticPronunciationTrigger"/> paired with the wake-up word directly.
    /// </summary>
    public class TriggerItem : BaseNotifyPropertyChanged
    {
        private bool isAudioDraft;
        private bool isAudio;
        private bool isRecording;
        private bool isPlaying;
        private string value = string.Empty;
        private string errorMessage = string.Empty;

        public TriggerItem(bool isAudioDraft = false)
        {
            this.isAudioDraft = isAudioDraft;
            if (isAudioDraft)
            {
                AudioId = System.Guid.NewGuid();
            }
        }

        /// <summary>
        /// Stable id of an acoustic-trigger draft before its recording exists.
        /// </summary>
        public System.Guid? AudioId { get; private set; }

        /// <summary>
        /// intent trigger, or the serialized acoustic token of already paired wake-up word.
        /// </summary>
        public string Value
        {
            get => value;
            set
            {
                // An equal value returns early, so no notifications are raised and the draft flag
                // is kept.
                if (this.value == value)
                {
                    return;
                }

                this.value = value;
                // Any assignment ends the draft state, so a draft stays a draft only until its
                // recording or a written value is set.
                isAudioDraft = false;
                // Any value that parses as an acoustic token turns the row into a recorded audio
                // trigger; anything else clears the audio state and the id.
                isAudio = AcousticPronunciationTrigger.TryGetAudio(value, out var audioTrigger);
                AudioId = audioTrigger?.Id;

                // A new value clears the previous validation error.
                ErrorMessage = string.Empty;
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(IsAudio));
                OnPropertyChanged(nameof(HasAudio));
                OnPropertyChanged(nameof(AudioId));
            }
        }

        /// <summary>
        /// The editable row can hold a not-yet-recorded acoustic trigger.
        /// </summary>
        public bool IsAudio => isAudio || isAudioDraft;

        /// <summary>
        /// A trigger where the wake-up word and a trigger sound is paired with an audio sound
        /// that where the command should look like.
        /// </summary>
        public bool HasAudio => isAudio;

        /// <summary>
        /// Only rows created as audio drafts, or already holding audio, have an id; calling this on
        /// a plain written trigger throws.
        /// </summary>
        public void SetAudio(byte[] wavAudio)
        {
            var audioId = AudioId ?? throw new System.InvalidOperationException("Create an audio trigger before setting its recording.");

            Value = AcousticPronunciationTrigger.Serialize(wavAudio, audioId);
        }

        public bool IsRecording { get => isRecording; internal set => SetField(ref isRecording, value); }

        public bool IsPlaying { get => isPlaying; internal set => SetField(ref isPlaying, value); }

        public string ErrorMessage
        {
            get => errorMessage;
            internal set
            {
                if (SetField(ref errorMessage, value))
                {
                    OnPropertyChanged(nameof(HasError));
                }
            }
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    }
}
