using Mibevex.Sun.Shared.Model;

namespace Mibevex.SunWin.Model
{
    /// <summary>
    /// User settings as persisted to the settings file. Nullable flags let an unset value be told
    /// apart from false when older files are read.
    /// </summary>
    public class StoredUserSettings
    {
        public DictationBoxBehavior DictationBoxBehavior { get; set; }
        public TextTransferType TextTransferType { get; set; }
        /// <summary>
        /// When enabled initial results, like the wake-up word result or mouse grid selection, will be sent to the active window immediately.
        /// When disabled (default for existing configurations), initial results are inserted into the dictation box and transferred on speech end.
        /// Can be disabled again when causing issues.
        /// </summary>
        public bool? EnableDedicatedWordTransfer { get; set; }
        /// <summary>
        /// Kept only so older files that stored the plain token can still be read.
        /// </summary>
        [Obsolete("Use the EncryptedAuthenticationToken instead")]
        public SunAuthenticationToken? AuthenticationToken { get; set; }
        public string? EncryptedAuthenticationToken { get; set; }
        public bool IsWindowTopmost { get; set; }
        public List<string> Hotkeys { get; set; } = new List<string>();
        public Guid RecognizerModelId { get; set; }
        public string? RecognizerModelName { get; set; }
        /// <summary>
        /// Defaults to true when the stored file lacks this value.
        /// </summary>
        public bool? EnableSpeechCommandPopupNotification { get; set; } = true;
        public bool EnableWakeUpWord { get; set; } = true;
        /// <summary>
        /// Hotkeys for locking and unlocking all text fields, seperated by ;. Always has to contain two hotkeys
        /// </summary>
        public List<string>? TextFieldLockHotkeys { get; set; }
        public LiveRecognitionStoppingType LiveRecognitionStoppingType { get; set; }
        public bool AutoAddNewLineAfterTextTransfer { get; set; }

        public UserMicrophone? Microphone { get; set; }
        public string? DisplayLanguage { get; set; }
        public bool? EnablePhilipsSpeechMike { get; set; }
        [Obsolete("Replaced by EnableDictaphonePushToTalk. Only read to migrate the settings of SunWin 5.6 and older.")]
        public bool? EnablePhilipsSpeechMikePushToTalk { get; set; }
        public bool? EnableOlympus { get; set; }
        public bool? EnableGrundig { get; set; }
        public bool? EnableDictaphonePushToTalk { get; set; }

        public bool PermanentlyDisableLocalKaldi { get; set; }

        /// <summary>
        /// Version that wrote these settings, so migrations can tell how old the file is.
        /// </summary>
        public Version? SettingsApplicationVersion { get; set; }
    }

    /// <summary>
    /// Identity of the chosen microphone, stored by GUIDs and names so it can be matched again on
    /// later starts.
    /// </summary>
    public class UserMicrophone
    {
        public Guid ManufacturerGuid { get; set; }
        public Guid NameGuid { get; set; }
        public Guid ProductGuid { get; set; }
        public string ProductName { get; set; }
        public string FriendlyName { get; set; }
        public string DeviceFriendlyName { get; set; }
    }
}
