/*
 * Backs the user and general settings view. Most properties pass straight through to injected
 * services for login state, microphone, recognizer models, wake-up word, start on boot and display
 * language. Instead of storing copies, it re-raises PropertyChanged from those services under the
 * same property name, so its property names must match the source names for bindings to refresh.
 * The recognizer model list gets a trailing "add language model" entry; selecting it starts the
 * install command rather than changing the live model.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class UserViewModel : ViewModelBase
    {
        private IEnumerable<LanguageVm> _Languages;

        public record LanguageVm(string Name, CultureInfo CultureInfo);

        /// <summary>
        /// Initialized from the culture active when the view model is created, using the same
        /// display-name rule as Languages so that record equality can match an entry of that list.
        /// </summary>
        private LanguageVm _SelectedLanguage = new LanguageVm(FirstCharToUpper(LocalizeDictionary.Instance.Culture.NativeName), LocalizeDictionary.Instance.Culture);

        private readonly StartOnWindowsBoot startOnWindowsBoot;
        private readonly RecognizerModelManager recognizerModelManager;
        private readonly UserInformation userInformation;
        private readonly OnlineClient onlineClient;
        private readonly WakeUpWordRecognizer wakeUpWordRecognizer;
        private readonly InstallOfflineRecognizerModelCommand installOfflineRecognizerModelCommand;

        /// <summary>
        /// Reads through to onlineClient, whose PropertyChanged handler re-raises the same names,
        /// such as IsLoggedIn.
        /// </summary>
        public bool IsLoggedIn => onlineClient.IsLoggedIn;

        public string UserName => onlineClient.UserName;

        public AudioInput SelectedMicrophone => userInformation.SelectedMicrophone;

        public bool OfflineMode => userInformation.OfflineMode;

        /// <summary>
        /// Builds a new list on every read: the manager's models, followed by an entry with Id
        /// Guid.Empty and a localized name. SelectedLiveRecognizerModel treats that entry as the
        /// add-model action.
        /// </summary>
        public IEnumerable<AvailableRecognizerModel> RecognizerModels
        {
            get
            {
                var models = new List<AvailableRecognizerModel>();
                models.AddRange(recognizerModelManager.RecognizerModels);

                var addRecognizerModel = new AvailableRecognizerModel(new RecognizerModel()
                {
                    Id = Guid.Empty,
                    Description = Localize.Value<string>("UserView.LanguageModel.Option.AddLanguageModel"),
                    Name = Localize.Value<string>("UserView.LanguageModel.Option.AddLanguageModel"),
                });

                addRecognizerModel.ShowIcon = false;
                models.Add(addRecognizerModel);

                return models;
            }
        }

        /// <summary>
        /// True while the manager refreshes its list or the install command runs; the constructor
        /// re-raises it when the command changes.
        /// </summary>
        public bool IsUpdatingRecognizerModels => recognizerModelManager.IsUpdatingRecognizerModels || installOfflineRecognizerModelCommand.IsRunning;

        public bool IsInstallingRecognizerModels => installOfflineRecognizerModelCommand.IsRunning;

        /// <summary>
        /// Counts only the manager's models, so the entry appended in RecognizerModels never hides
        /// the empty case. Example: logged in, not updating and zero models gives true.
        /// </summary>
        public bool ContactAdministratorToGetAccessToModels
        {
            get
            {
                return (onlineClient.IsLoggedIn || OfflineMode)
                    && !IsUpdatingRecognizerModels
                    && recognizerModelManager.RecognizerModels.Count() == 0;
            }
        }

        public AvailableRecognizerModel SelectedLiveRecognizerModel
        {
            get => recognizerModelManager.SelectedLiveRecognizerModel;
            set
            {
                // A null value has no Id, so it is passed on to the manager like a real model.
                // Only the Guid.Empty entry triggers the install, and then the manager's selection
                // stays unchanged.
                if (value?.Id == Guid.Empty)
                {
                    if (installOfflineRecognizerModelCommand.CanExecute(this))
                    {
                        installOfflineRecognizerModelCommand.Execute(this);
                    }
                }
                else
                {
                    recognizerModelManager.SelectedLiveRecognizerModel = value;
                }
            }
        }

        public bool IsWindowTopmost
        {
            get => userInformation.IsWindowTopmost;
            set => userInformation.IsWindowTopmost = value;
        }

        public bool EnableSpeechCommandPopupNotification
        {
            get => userInformation.EnableSpeechCommandPopupNotification;
            set => userInformation.EnableSpeechCommandPopupNotification = value;
        }

        public bool StartOnWindowsBoot
        {
            get => startOnWindowsBoot.IsEnabled;
            set => startOnWindowsBoot.IsEnabled = value;
        }

        public bool EnableWakeUpWord
        {
            get => wakeUpWordRecognizer.IsEnabled;
            set => wakeUpWordRecognizer.IsEnabled = value;
        }

        public bool IsWakeUpWordAvailable => recognizerModelManager.IsWakeUpWordAvailable;

        public bool IsMouseGridAvailable => recognizerModelManager.IsMouseGridAvailable;

        /// <summary>
        /// True when at least one of the two features is missing.
        /// </summary>
        public bool IsEitherMouseGridOrWakeUpWordNotAvailable => !recognizerModelManager.IsMouseGridAvailable || !recognizerModelManager.IsWakeUpWordAvailable;

        public IEnumerable<LanguageVm> Languages
        {
            get
            {
                // Caches the Select query, not its results, so each enumeration builds new
                // LanguageVm instances. Record value equality on Name and CultureInfo keeps them
                // comparable with SelectedLanguage.
                if (_Languages is null)
                {
                    _Languages = LocalizeDictionary.Instance.MergedAvailableCultures.Select(x => new LanguageVm(FirstCharToUpper(x.NativeName), x));
                }

                return _Languages;
            }
        }

        public LanguageVm SelectedLanguage
        {
            get
            {
                return _SelectedLanguage;
            }
            set
            {
                // Uses record comparison, so choosing an equal language again does nothing. Null
                // clears the selection without touching localization or the stored display
                // language. This setter raises no change notification itself.
                if (_SelectedLanguage != value)
                {
                    _SelectedLanguage = value;

                    if (value != null)
                    {
                        // Switches the app's localization first, then stores the culture name in
                        // userInformation.
                        Mibevex.Sun.CrashReport.Startup.SetupLocalization(value.CultureInfo.Name);
                        userInformation.DisplayLanguage = value.CultureInfo.Name;
                    }
                }
            }
        }

        public OpenMicrophoneCheckCommand OpenMicrophoneCheckCommand { get; }
        public LoginCommand LoginCommand { get; }
        public LogoutCommand LogoutCommand { get; }
        public OpenPrivacyPolicyCommand OpenPrivacyPolicyCommand { get; }
        public UpdateAvailableRecognizersCommand UpdateAvailableRecognizersCommand { get; }


        /// <summary>
        /// The injected commands are exposed unchanged as properties; only
        /// installOfflineRecognizerModelCommand is also kept privately and watched for changes.
        /// </summary>
        public UserViewModel(StartOnWindowsBoot startOnWindowsBoot,
            RecognizerModelManager recognizerModelManager,
            UserInformation userInformation,
            ConnectionSettings connectionSettings,
            OnlineClient onlineClient,
            OpenMicrophoneCheckCommand OpenMicrophoneCheckCommand,
            LoginCommand LoginCommand,
            LogoutCommand LogoutCommand,
            WakeUpWordRecognizer wakeUpWordRecognizer,
            InstallOfflineRecognizerModelCommand installOfflineRecognizerModelCommand,
            UpdateAvailableRecognizersCommand UpdateAvailableRecognizersCommand,
            OpenPrivacyPolicyCommand openPrivacyPolicyCommand) : base()
        {
            this.startOnWindowsBoot = startOnWindowsBoot;
            this.recognizerModelManager = recognizerModelManager;
            this.userInformation = userInformation;
            this.onlineClient = onlineClient;
            this.OpenMicrophoneCheckCommand = OpenMicrophoneCheckCommand;
            this.LoginCommand = LoginCommand;
            this.LogoutCommand = LogoutCommand;
            this.wakeUpWordRecognizer = wakeUpWordRecognizer;
            this.installOfflineRecognizerModelCommand = installOfflineRecognizerModelCommand;
            this.UpdateAvailableRecognizersCommand = UpdateAvailableRecognizersCommand;
            this.OpenPrivacyPolicyCommand = openPrivacyPolicyCommand;

            // The handlers below forward changes from the services. recognizerModelManager is
            // subscribed twice, and each of its handlers re-raises the original name plus one
            // derived property that depends on the manager.
            installOfflineRecognizerModelCommand.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(IsInstallingRecognizerModels));
                OnPropertyChanged(nameof(IsUpdatingRecognizerModels));
            };

            installOfflineRecognizerModelCommand.CanExecuteChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(IsUpdatingRecognizerModels));
            };

            onlineClient.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(e.PropertyName);
            };

            recognizerModelManager.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged(nameof(ContactAdministratorToGetAccessToModels));
            };

            userInformation.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(e.PropertyName);
            };

            connectionSettings.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(e.PropertyName);
            };

            recognizerModelManager.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(e.PropertyName);
                OnPropertyChanged(nameof(IsEitherMouseGridOrWakeUpWordNotAvailable));
            };

            // to update the "add model title" depending in the current language
            LocalizeDictionary.Instance.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(RecognizerModels));
            };
        }

        /// <summary>
        /// Capitalizes the first character using the current culture, so "français" becomes
        /// "Français". The invariant culture's native name is replaced with "English (UK)". An
        /// empty string throws on input[0].
        /// </summary>
        private static string FirstCharToUpper(string input)
        {
            if (input is null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            return input switch
            {
                "Invariant Language (Invariant Country)" => "English (UK)",
                _ => input[0].ToString().ToUpper() + input.Substring(1)
            };
        }
    }
}
