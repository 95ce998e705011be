/*
 * Observable in-memory user preferences and session state: the topmost window flag, offline and
 * development modes, the live-recognition stopping type, an automatic newline after text transfer,
 * the selected microphone, the display language, popup notifications and dictaphone device
 * switches. Each setter goes through SetField, and AboutViewModel forwards the resulting change
 * events and toggles DevelopmentMode. StoredUserSettings makes several of these options nullable,
 * but here every flag is a plain bool that starts false. The microphone is held as an AudioInput
 * object rather than as the stored identifiers in UserMicrophone.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.SunWin.Model
{
    public class UserInformation : BaseNotifyPropertyChanged
    {
        bool _IsWindowTopmost;
        /// <summary>
        /// Offline mode
        /// </summary>
        bool _OfflineMode;
        /// <summary>
        /// Enables access to experimental features in the sun win UI
        /// </summary>
        bool _DevelopmentMode;
        LiveRecognitionStoppingType _LiveRecognitionStoppingType;
        bool _AutoAddNewLineAfterTextTransfer;
        AudioInput? _SelectedMicrophone;
        string? _DisplayLanguage;
        bool _EnableSpeechCommandPopupNotification;
        bool _EnablePhilipsSpeechMike;
        bool _EnableOlympus;
        bool _EnableGrundig;
        /// <summary>
        /// This covers push-to-talk for dictaphones in general; StoredUserSettings keeps an older,
        /// Philips-only push-to-talk flag that is marked obsolete in favor of this one.
        /// </summary>
        bool _EnableDictaphonePushToTalk;

        public bool IsWindowTopmost { get => _IsWindowTopmost; set => SetField(ref _IsWindowTopmost, value); }
        public bool OfflineMode { get => _OfflineMode; set => SetField(ref _OfflineMode, value); }
        public bool DevelopmentMode { get => _DevelopmentMode; set => SetField(ref _DevelopmentMode, value); }
        public LiveRecognitionStoppingType LiveRecognitionStoppingType { get => _LiveRecognitionStoppingType; set => SetField(ref _LiveRecognitionStoppingType, value); }
        public bool AutoAddNewLineAfterTextTransfer { get => _AutoAddNewLineAfterTextTransfer; set => SetField(ref _AutoAddNewLineAfterTextTransfer, value); }
        public AudioInput? SelectedMicrophone { get => _SelectedMicrophone; set => SetField(ref _SelectedMicrophone, value); }
        public string? DisplayLanguage { get => _DisplayLanguage; set => SetField(ref _DisplayLanguage, value); }
        public bool EnableSpeechCommandPopupNotification { get => _EnableSpeechCommandPopupNotification; set => SetField(ref _EnableSpeechCommandPopupNotification, value); }
        public bool EnablePhilipsSpeechMike { get => _EnablePhilipsSpeechMike; set => SetField(ref _EnablePhilipsSpeechMike, value); }
        public bool EnableOlympus { get => _EnableOlympus; set => SetField(ref _EnableOlympus, value); }
        public bool EnableGrundig { get => _EnableGrundig; set => SetField(ref _EnableGrundig, value); }
        public bool EnableDictaphonePushToTalk { get => _EnableDictaphonePushToTalk; set => SetField(ref _EnableDictaphonePushToTalk, value); }
    }
}
