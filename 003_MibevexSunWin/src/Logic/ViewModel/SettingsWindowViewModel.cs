/*
 * Gathers the settings window's child view models and passes through recognizer state, login and
 * connection status, and development mode from the shared services. The constructor re-raises each
 * service's PropertyChanged under the same property name, so bindings to this object refresh when
 * a service changes. The microphone-toggle hotkey prefers starting the recognizer over stopping
 * it. The unsaved-changes methods consult only the speech commands section. ContainsUnsavedChanges
 * also stops trigger audio before it reports, so the check changes state.
 */
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class SettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the swappable child view models; the constructor assigns them
        /// directly rather than through the private setters.
        /// </summary>
        private RecognizeFromAudioFileViewModel _RecognizeFromAudioFileViewModel;
        private AcousticPronunciationViewModel _AcousticPronunciationViewModel;
        /// <summary>
        /// Holds a UserViewModel, exposed as SettingsViewModel; the property name does not match
        /// the type.
        /// </summary>
        private UserViewModel _SettingsViewModel;
        private TextTransferViewModel _TextTransferViewModel;
        private RecognitionUtteranceHistoryViewModel _RecognitionUtteranceHistoryViewModel;
        private AboutViewModel _AboutViewModel;
        private DebugEditTextControlSupportViewModel _DebugEditTextControlSupportViewModel;
        private ShortcutAdministrationViewModel _ShortcutAdministrationViewModel;
        private ReportWordViewModel _ReportWordViewModel;
        private SpeechCommandsAdministrationViewModel _SpeechCommandsAdministrationViewModel;

        private readonly UserInformation userInformation;
        private readonly HotKeysHandler hotKeysHandler;
        private readonly LiveRecognition liveRecognition;
        private readonly OnlineClient onlineClient;

        /// <summary>
        /// These read the services on every get and keep no copy, so their change notifications
        /// come only from the forwarding in the constructor.
        /// </summary>
        public RecognizerState State => liveRecognition.State;
        public bool IsLoggedIn => onlineClient.IsLoggedIn;
        public bool DevelopmentMode => userInformation.DevelopmentMode;
        public bool IsConnectedToServer => onlineClient.IsConnectedToServer;

        public RecognizeFromAudioFileViewModel RecognizeFromAudioFileViewModel
        {
            get => _RecognizeFromAudioFileViewModel;
            private set => SetField(ref _RecognizeFromAudioFileViewModel, value);
        } 
        public AcousticPronunciationViewModel AcousticPronunciationViewModel 
        {
            get => _AcousticPronunciationViewModel;
            private set => SetField(ref _AcousticPronunciationViewModel, value);
        }

        public UserViewModel SettingsViewModel 
        {
            get => _SettingsViewModel;
            private set => SetField(ref _SettingsViewModel, value);
        }

        public TextTransferViewModel TextTransferViewModel
        {
            get => _TextTransferViewModel;
            private set => SetField(ref _TextTransferViewModel, value);
        }

        public RecognitionUtteranceHistoryViewModel RecognitionUtteranceHistoryViewModel 
        {
            get => _RecognitionUtteranceHistoryViewModel;
            private set => SetField(ref _RecognitionUtteranceHistoryViewModel, value);
        }

        /// <summary>
        /// Unlike the other child view models, these two are get-only and fixed at construction.
        /// </summary>
        public SpeechRecognizerSocketStatisticsViewModel SpeechRecognizerSocketStatisticsViewModel { get; }
        public LocalInferenceViewModel LocalInferenceViewModel { get; }

        public AboutViewModel AboutViewModel 
        {
            get => _AboutViewModel;
            private set => SetField(ref _AboutViewModel, value);
        }

        public DebugEditTextControlSupportViewModel DebugEditTextControlSupportViewModel 
        {
            get => _DebugEditTextControlSupportViewModel;
            private set => SetField(ref _DebugEditTextControlSupportViewModel, value);
        }

        public ShortcutAdministrationViewModel ShortcutAdministrationViewModel
        {
            get => _ShortcutAdministrationViewModel;
            private set => SetField(ref _ShortcutAdministrationViewModel, value);
        }

        public ReportWordViewModel ReportWordViewModel
        {
            get => _ReportWordViewModel;
            private set => SetField(ref _ReportWordViewModel, value);
        }

        public SpeechCommandsAdministrationViewModel SpeechCommandsAdministrationViewModel 
        {
            get => _SpeechCommandsAdministrationViewModel;
            private set => SetField(ref _SpeechCommandsAdministrationViewModel, value);
        }

        public StartRecognizerCommand StartRecognizerCommand { get; }
        public StopRecognizerCommand StopRecognizerCommand { get; }

        public SettingsWindowViewModel(
            UserInformation userInformation,
            SpeechCommandsAdministrationViewModel speechCommandsAdministrationViewModel,
            ReportWordViewModel reportWordViewModel,
            RecognizeFromAudioFileViewModel recognizeFromAudioFile,
            AcousticPronunciationViewModel acousticPronunciationViewModel,
            UserViewModel settings,
            TextTransferViewModel textTransferViewModel,
            AboutViewModel aboutViewModel,
            RecognitionUtteranceHistoryViewModel recognitionUtteranceHistoryViewModel,
            SpeechRecognizerSocketStatisticsViewModel speechRecognizerSocketStatisticsViewModel,
            LocalInferenceViewModel localInferenceViewModel,
            DebugEditTextControlSupportViewModel debugEditTextControlSupportViewModel,
            ShortcutAdministrationViewModel shortcutAdministrationViewModel,
            StartRecognizerCommand startRecognizerCommand,
            StopRecognizerCommand stopRecognizerCommand,
            HotKeysHandler hotKeysHandler,
            LiveRecognition liveRecognition,
            OnlineClient onlineClient)
        {
            _ReportWordViewModel = reportWordViewModel;
            _SpeechCommandsAdministrationViewModel = speechCommandsAdministrationViewModel;

            this.userInformation = userInformation;
            _RecognizeFromAudioFileViewModel = recognizeFromAudioFile;            
            _AcousticPronunciationViewModel = acousticPronunciationViewModel;
            _SettingsViewModel = settings;
            _TextTransferViewModel = textTransferViewModel;
            _AboutViewModel = aboutViewModel;
            _RecognitionUtteranceHistoryViewModel = recognitionUtteranceHistoryViewModel;
            SpeechRecognizerSocketStatisticsViewModel = speechRecognizerSocketStatisticsViewModel;
            LocalInferenceViewModel = localInferenceViewModel;
            _DebugEditTextControlSupportViewModel = debugEditTextControlSupportViewModel;
            _ShortcutAdministrationViewModel = shortcutAdministrationViewModel;
            StartRecognizerCommand = startRecognizerCommand;
            StopRecognizerCommand = stopRecognizerCommand;
            this.hotKeysHandler = hotKeysHandler;
            this.liveRecognition = liveRecognition;
            this.onlineClient = onlineClient;
            // Every name the sources raise is re-raised here, including names this class does not
            // expose. For example, liveRecognition raising "State" refreshes bindings to State
            // above.
            this.onlineClient.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            this.liveRecognition.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            this.userInformation.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            // Both commands are queried and run with a null parameter. Start wins if both could
            // execute. If neither can execute, the key press does nothing.
            hotKeysHandler.OnToggleMicrophone += (s, e) =>
            {
                if (StartRecognizerCommand.CanExecute(null))
                {
                    StartRecognizerCommand.Execute(null);
                }
                else if (StopRecognizerCommand.CanExecute(null))
                {
                    StopRecognizerCommand.Execute(null);
                }
            };
        }

        /// <summary>
        /// DeactivateTriggerAudio runs with saveRecording true before ContainsChanges is read, so
        /// any active trigger recording is stopped and kept first. The call changes state even when
        /// it returns false.
        /// </summary>
        public bool ContainsUnsavedChanges()
        {
            SpeechCommandsAdministrationViewModel.DeactivateTriggerAudio(saveRecording: true);
            return SpeechCommandsAdministrationViewModel.ContainsChanges;
        }

        /// <summary>
        /// Only the speech commands section is discarded; the other child view models are not
        /// touched.
        /// </summary>
        public void DiscardUnsavedChanges()
        {
            SpeechCommandsAdministrationViewModel.DiscardChanges();
        }

        /// <summary>
        /// Only the speech commands section is saved, matching what ContainsUnsavedChanges checks.
        /// </summary>
        public void SaveUnsavedChanges()
        {
            SpeechCommandsAdministrationViewModel.SaveChanges();
        }
    }
}
