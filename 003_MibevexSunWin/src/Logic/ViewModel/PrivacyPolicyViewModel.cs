/*
 * View model for a privacy policy consent screen. DownloadPrivacyPolícies fetches the latest
 * policy sections and the user's earlier responses, then picks a text for each section and builds
 * the list of languages the user can switch between. Two acceptance flags are linked, so
 * improvement data can only be accepted while personal usage is accepted. OkCommand runs
 * SaveResponse on the thread pool, and OkCommand stays disabled until a download has filled the
 * policies and the first three section texts. SaveResponse may ask the user to confirm a decline,
 * then stores one response for each section whose answer no group controls.
 */
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using Mibevex.SunWin.View.Localization;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class PrivacyPolicyViewModel : ViewModelBase
    {
        private bool _DataForPersonalUsageAcceptance;        
        /// <summary>
        /// Turning personal usage off also clears the improvement flag, because the improvement
        /// flag depends on it. For example, true/true becomes false/false.
        /// </summary>
        public bool DataForPersonalUsageAcceptance
        {
            get => _DataForPersonalUsageAcceptance;

            set
            {
                SetField(ref _DataForPersonalUsageAcceptance, value);

                // Reads the property after SetField, so this tests the value just stored.
                if (!DataForPersonalUsageAcceptance)
                {
                    DataToImproveTheSystemAcceptance = false;
                }
            }
        }

        private bool _DataToImproveTheSystemAcceptance;
        public bool DataToImproveTheSystemAcceptance
        {
            get => _DataToImproveTheSystemAcceptance;
            // Refuses true while personal usage is false and stores false instead. For example,
            // personal usage false and improvement set to true leaves improvement false.
            set
            {
                if (value && !DataForPersonalUsageAcceptance)
                {
                    SetField(ref _DataToImproveTheSystemAcceptance, false);
                    return;
                }

                SetField(ref _DataToImproveTheSystemAcceptance, value);
            }
        }


        private readonly IMasterClient masterClient;
        private readonly UserInformation userInformation;
        private readonly ILogger<PrivacyPolicyViewModel> logger;

        private bool _IsSavingResponse;
        /// <summary>
        /// Refreshes the OK command's can-execute state, so the button disables while a save is
        /// running.
        /// </summary>
        public bool IsSavingResponse
        {
            get => _IsSavingResponse;
            set
            {
                SetField(ref _IsSavingResponse, value);
                OkCommand.InvokeCanExecuteChanged();
            }
        }

        private bool _IsDownloadingPrivacyPolicy;
        public bool IsDownloadingPrivacyPolicy
        {
            get => _IsDownloadingPrivacyPolicy;
            set => SetField(ref _IsDownloadingPrivacyPolicy, value);
        }


        private bool _PrivacyPolicyCompleted;
        /// <summary>
        /// Set true only after every non-group section was saved. Reset to false at the start of
        /// each download.
        /// </summary>
        public bool PrivacyPolicyCompleted
        {
            get => _PrivacyPolicyCompleted;
            set
            {
                SetField(ref _PrivacyPolicyCompleted, value);
                OkCommand.InvokeCanExecuteChanged();
            }
        }


        /// <summary>
        /// Holds the full exception text from the last failed download. Cleared at the start of
        /// each download.
        /// </summary>
        private string? _DownloadError;
        public string? DownloadError
        {
            get => _DownloadError;
            set => SetField(ref _DownloadError, value);
        }

        /// <summary>
        /// Holds the full exception text from a failed save.
        /// </summary>
        private string? _UploadError;
        public string? UploadError
        {
            get => _UploadError;
            set => SetField(ref _UploadError, value);
        }

        /// <summary>
        /// The user's own earlier personal-usage answer from the server, or null when there was
        /// none. SaveResponse reads it to decide whether to ask for confirmation.
        /// </summary>
        private bool? prevDataForPersonalUsageUserResponse;

        private LatestPrivacyPolicies _PrivacyPolicies;
        private LatestPrivacyPolicyText _ShownUseOfSpeechRecognitionText;
        private LatestPrivacyPolicyText _ShownDataForPersonalUsageText;
        private LatestPrivacyPolicyText _ShownDataToImproveTheSystemText;
        private LatestPrivacyPolicyText _ShownShownCompanyInformationText;

        /// <summary>
        /// A non-null group response means a group decides that section. SaveResponse then skips
        /// it, and the setters here do not store it.
        /// </summary>
        private PrivacyPolicyGroupResponse _UseOfSpeechRecognitionGroupResponse;
        private PrivacyPolicyGroupResponse _DataForPersonalUsageGroupResponse;
        private PrivacyPolicyGroupResponse _DataToImproveTheSystemGroupResponse;

        public string ShownPrivacyPolicy
        {
            get
            {
                // Null sections add nothing. A literal break tag always separates the improvement
                // text from the company information.
                return $"{ShownUseOfSpeechRecognitionText?.Text}" +
                       $"{ShownDataForPersonalUsageText?.Text}" +
                       $"{ShownDataToImproveTheSystemText?.Text}<br/>" +
                       $"{ShownCompanyInformationText?.Text}";
            }
        }

        public string? PrivacyPolicyDate
        {
            get
            {
                // Takes the latest Released value of the three consent sections; company
                // information is left out. When every value is null, Max over the nullable
                // sequence gives null, and the property returns null.
                DateTimeOffset? maxDate = new DateTimeOffset?[]
                {
                    PrivacyPolicies?.DataForPersonalUsage?.Released,
                    PrivacyPolicies?.UseOfSpeechRecognition?.Released,
                    PrivacyPolicies?.DataToImproveTheSystem?.Released
                }.Where(d => d.HasValue).Max();

                CultureInfo cultureInfo = new CultureInfo(Mibevex.Sun.CrashReport.View.Localization.LocalizationProvider.GetCurrentLanguage());

                // "G" is the general date plus long time pattern of the current UI language's
                // culture.
                return maxDate?.ToString("G", cultureInfo);
            }
        }

        /// <summary>
        /// ShownPrivacyPolicy and PrivacyPolicyDate are computed from this value, so their change
        /// notifications are raised by hand here.
        /// </summary>
        public LatestPrivacyPolicies PrivacyPolicies
        {
            get => _PrivacyPolicies;
            set
            {
                SetField(ref _PrivacyPolicies, value);
                OnPropertyChanged(nameof(ShownPrivacyPolicy));
                OnPropertyChanged(nameof(PrivacyPolicyDate));
                OkCommand.InvokeCanExecuteChanged();
            }
        }


        /// <summary>
        /// Each shown-text setter also notifies the combined text and requeries OK, because
        /// canExecute checks these texts.
        /// </summary>
        public LatestPrivacyPolicyText ShownUseOfSpeechRecognitionText
        {
            get => _ShownUseOfSpeechRecognitionText;
            set
            {
                SetField(ref _ShownUseOfSpeechRecognitionText, value);
                OnPropertyChanged(nameof(ShownPrivacyPolicy));
                OkCommand.InvokeCanExecuteChanged();
            }
        }

        public LatestPrivacyPolicyText ShownDataForPersonalUsageText
        {
            get => _ShownDataForPersonalUsageText;
            set
            {
                SetField(ref _ShownDataForPersonalUsageText, value);
                OnPropertyChanged(nameof(ShownPrivacyPolicy));
                OkCommand.InvokeCanExecuteChanged();
            }
        }

        public LatestPrivacyPolicyText ShownDataToImproveTheSystemText
        {
            get => _ShownDataToImproveTheSystemText;
            set
            {
                SetField(ref _ShownDataToImproveTheSystemText, value);
                OnPropertyChanged(nameof(ShownPrivacyPolicy));
                OkCommand.InvokeCanExecuteChanged();
            }
        }

        public LatestPrivacyPolicyText ShownCompanyInformationText
        {
            get => _ShownShownCompanyInformationText;
            set
            {
                SetField(ref _ShownShownCompanyInformationText, value);
                OnPropertyChanged(nameof(ShownPrivacyPolicy));
                OkCommand.InvokeCanExecuteChanged();
            }
        }

        private string _SelectedPrivacyPolicyLanguage = "";
        /// <summary>
        /// Changing the language looks up each section's text in that language. When the lookup
        /// returns null, the section keeps its previous text, so a section without that language
        /// keeps showing its old one.
        /// </summary>
        public string SelectedPrivacyPolicyLanguage
        {
            get => _SelectedPrivacyPolicyLanguage;
            set
            {
                SetField(ref _SelectedPrivacyPolicyLanguage, value);
                ShownUseOfSpeechRecognitionText = PrivacyPolicyHelper.TryGetPrivacyPolicy(PrivacyPolicies?.UseOfSpeechRecognition?.Texts, SelectedPrivacyPolicyLanguage) ?? ShownUseOfSpeechRecognitionText;
                ShownDataForPersonalUsageText = PrivacyPolicyHelper.TryGetPrivacyPolicy(PrivacyPolicies?.DataForPersonalUsage?.Texts, SelectedPrivacyPolicyLanguage) ?? ShownDataForPersonalUsageText;
                ShownDataToImproveTheSystemText = PrivacyPolicyHelper.TryGetPrivacyPolicy(PrivacyPolicies?.DataToImproveTheSystem?.Texts, SelectedPrivacyPolicyLanguage) ?? ShownDataToImproveTheSystemText;
                ShownCompanyInformationText = PrivacyPolicyHelper.TryGetPrivacyPolicy(PrivacyPolicies?.CompanyInformation?.Texts, SelectedPrivacyPolicyLanguage) ?? ShownCompanyInformationText;
            }
        }

        /// <summary>
        /// The distinct languages across all four sections, in sorted order. Each download replaces
        /// the list as a whole.
        /// </summary>
        private List<string> _PrivacyPolicyLanguages = new List<string>();
        public List<string> PrivacyPolicyLanguages{
            get => _PrivacyPolicyLanguages;
            set => SetField(ref _PrivacyPolicyLanguages, value);
        }

        /// <summary>
        /// Group responses are filled by DownloadPrivacyPolícies and reset to null at its start.
        /// </summary>
        public PrivacyPolicyGroupResponse UseOfSpeechRecognitionGroupResponse
        {
            get => _UseOfSpeechRecognitionGroupResponse;
            set => SetField(ref _UseOfSpeechRecognitionGroupResponse, value);
        }

        public PrivacyPolicyGroupResponse DataForPersonalUsageGroupResponse
        {
            get => _DataForPersonalUsageGroupResponse;
            set => SetField(ref _DataForPersonalUsageGroupResponse, value);
        }

        public PrivacyPolicyGroupResponse DataToImproveTheSystemGroupResponse
        {
            get => _DataToImproveTheSystemGroupResponse;
            set => SetField(ref _DataToImproveTheSystemGroupResponse, value);
        }

        /// <summary>
        /// Count of one. It guards only the check-and-set of IsSavingResponse, not the network
        /// calls that follow.
        /// </summary>
        private readonly SemaphoreSlim saveLock = new SemaphoreSlim(1);

        public PrivacyPolicyViewModel(IMasterClient masterClient, UserInformation userInformation, ILogger<PrivacyPolicyViewModel> logger)
        {
            this.masterClient = masterClient;
            this.userInformation = userInformation;
            this.logger = logger;

            // Re-raises DevelopmentMode changes from UserInformation, so bindings to this view
            // model's DevelopmentMode update.
            this.userInformation.PropertyChanged += delegate (object? s, PropertyChangedEventArgs e)
            {
                if(e.PropertyName == nameof(DevelopmentMode))
                {
                    OnPropertyChanged(e.PropertyName);
                }
            };

            // Starts SaveResponse without awaiting it. SaveResponse catches its own errors and
            // reports them through UploadError.
            OkCommand = new RelayCommand(execute: _ =>
            {
                Task.Run(SaveResponse);
            }, canExecute: _ =>
            {
                // Enabled only when no save is running, policies are loaded and the first three
                // texts exist. At least one of the three group responses must also be null,
                // because if groups control all three there is nothing left to save. The company
                // text is not required.
                return !IsSavingResponse && PrivacyPolicies != null && ShownUseOfSpeechRecognitionText != null && ShownDataForPersonalUsageText != null && ShownDataToImproveTheSystemText != null
                        && (UseOfSpeechRecognitionGroupResponse == null || DataForPersonalUsageGroupResponse == null || DataToImproveTheSystemGroupResponse == null);
            });
        }


        public async Task DownloadPrivacyPolícies()
        {
            logger.LogInformation("Downloads the latest the privacy policy");
            try
            {
                // Resetting first disables OK during the download and stops group responses from a
                // previous download from lingering.
                PrivacyPolicyCompleted = false;
                IsDownloadingPrivacyPolicy = true;
                DownloadError = null;
                UseOfSpeechRecognitionGroupResponse = null;
                DataForPersonalUsageGroupResponse = null;
                DataToImproveTheSystemGroupResponse = null;
                ShownUseOfSpeechRecognitionText=null;
                ShownDataForPersonalUsageText=null;
                ShownDataToImproveTheSystemText=null;

                // Any exception from either server call, or from the logging below, goes to the
                // catch and fills DownloadError.
                PrivacyPolicies = await masterClient.GetLatestPrivacyPoliciesAsync();

                var response = await this.masterClient.GetUserPrivacyPolicyResponsesAsync();
                this.UseOfSpeechRecognitionGroupResponse = response.UseOfSpeechRecognitionGroupResponse;
                this.DataForPersonalUsageGroupResponse = response.DataForPersonalUsageGroupResponse;
                this.DataToImproveTheSystemGroupResponse = response.DataToImproveTheSystemGroupResponse;

                // Only the user-level answer is kept here; the group answer is handled through
                // DataForPersonalUsageGroupResponse.
                this.prevDataForPersonalUsageUserResponse = response.DataForPersonalUsageUserResponse?.PrivacyPolicyResponse;

                // A group answer beats the user's answer, and no answer means false. For example,
                // group null and user true gives true.
                DataForPersonalUsageAcceptance = response.DataForPersonalUsageGroupResponse?.PrivacyPolicyResponse ?? response.DataForPersonalUsageUserResponse?.PrivacyPolicyResponse ?? false;
                // Must run after personal usage is set, because this setter rejects true while
                // personal usage is false.
                DataToImproveTheSystemAcceptance = response.DataToImproveTheSystemGroupResponse?.PrivacyPolicyResponse ?? response.DataToImproveTheSystemUserResponse?.PrivacyPolicyResponse ?? false;

                logger.LogInformation(
                    $"Downloaded privacy policy: " +
                    $"UseOfSpeechRecognition: {this.PrivacyPolicies.UseOfSpeechRecognition.Id}, Released: {this.PrivacyPolicies.UseOfSpeechRecognition.Released} - " +
                    $"DataForPersonalUsage: {this.PrivacyPolicies.DataForPersonalUsage.Id}, Released: {this.PrivacyPolicies.DataForPersonalUsage.Released} - " +
                    $"DataToImproveTheSystem: {this.PrivacyPolicies.DataToImproveTheSystem.Id}, Released: {this.PrivacyPolicies.DataToImproveTheSystem.Released} - " +
                    $"CompanyInformation: {this.PrivacyPolicies.CompanyInformation.Id}, Released: {this.PrivacyPolicies.CompanyInformation.Released}");

                // Each section starts with its default text, whatever language that is.
                ShownUseOfSpeechRecognitionText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(PrivacyPolicies?.UseOfSpeechRecognition?.Texts);
                ShownDataForPersonalUsageText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(PrivacyPolicies?.DataForPersonalUsage?.Texts);
                ShownDataToImproveTheSystemText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(PrivacyPolicies?.DataToImproveTheSystem?.Texts);
                ShownCompanyInformationText = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(PrivacyPolicies?.CompanyInformation?.Texts);


                HashSet<string> languages = [];
                // AddIfNotExists skips a section that is missing entirely.
                AddIfNotExists(languages, PrivacyPolicies?.UseOfSpeechRecognition?.Texts.Select(x => x.Language));
                AddIfNotExists(languages, PrivacyPolicies?.DataForPersonalUsage?.Texts.Select(x => x.Language));
                AddIfNotExists(languages, PrivacyPolicies?.DataToImproveTheSystem?.Texts.Select(x => x.Language));
                AddIfNotExists(languages, PrivacyPolicies?.CompanyInformation?.Texts.Select(x => x.Language));
                // Sorted with the default string comparer.
                PrivacyPolicyLanguages = languages.OrderBy(x => x).ToList();

                // Takes the language of the first section that has a text, or an empty string. Its
                // setter then re-resolves all four sections in that language.
                SelectedPrivacyPolicyLanguage = (ShownUseOfSpeechRecognitionText?.Language ?? ShownDataForPersonalUsageText?.Language ?? ShownDataToImproveTheSystemText?.Language ?? ShownCompanyInformationText?.Language) ?? "";
            }
            catch (Exception e)
            {
                DownloadError = e.ToString();
                logger.LogError(e, "Failed to download the latest privacy policy");
            }
            finally
            {
                // Runs on success and failure alike, so the loading indicator always ends.
                IsDownloadingPrivacyPolicy = false;
            }
        }


        /// <summary>
        /// Adds each value not yet in the set. A null sequence adds nothing.
        /// </summary>
        private void AddIfNotExists<T>(HashSet<T> list, IEnumerable<T>? values)
        {
            if (values == null)
                return;

            foreach (var value in values)
            {
                if (!list.Contains(value))
                    list.Add(value);
            }
        }


        /// <summary>
        /// Re-checks the canExecute conditions, because the command only queues this work and the
        /// state can change before it runs.
        /// </summary>
        private async Task SaveResponse()
        {
            logger.LogInformation("Starts to save users privacy policy response");

            if (PrivacyPolicies == null)
            {
                logger.LogWarning("Cannot save users privacy policy response, PrivacyPolicies is null");
                return;
            }

            if (ShownUseOfSpeechRecognitionText == null)
            {
                logger.LogWarning("Cannot save users privacy policy response, ShownUseOfSpeechRecognitionText is null");
                return;
            }

            if (ShownDataForPersonalUsageText == null)
            {
                logger.LogWarning("Cannot save users privacy policy response, ShownDataForPersonalUsageText is null");
                return;
            }

            if (ShownDataToImproveTheSystemText == null)
            {
                logger.LogWarning("Cannot save users privacy policy response, ShownDataToImproveTheSystemText is null");
                return;
            }

            // A cheap check without the lock. It is repeated under the lock below, so only one
            // caller can claim the flag.
            if (IsSavingResponse)
            {
                logger.LogWarning("Cannot save users privacy policy response, is already saving the response");
                return;
            }

            // The lock is released before any network call, so it is never held across the long
            // awaits below.
            await saveLock.WaitAsync();
            try
            {
                if (IsSavingResponse)
                {
                    logger.LogWarning("Cannot save users privacy policy response, is already saving the response - 2");
                    return;
                }
                IsSavingResponse = true;
            }
            finally
            {
                saveLock.Release();
            }
            try
            {
                // Asks the server for the session count with both arguments null. Any session, or
                // an earlier user-level acceptance, triggers the decline confirmation.
                var sessionCount = await masterClient.CountUserSessionsAsync(null, null);

                if (prevDataForPersonalUsageUserResponse == true || sessionCount > 0)
                {

                    // Asks only when the user now declines personal usage and no group controls
                    // that answer.
                    if (!DataForPersonalUsageAcceptance && DataForPersonalUsageGroupResponse == null)
                    {
                        bool wantToContinue = false;
                        bool receivedAnswer = false;
                        // The dialog must run on the UI thread, so it is posted to the dispatcher.
                        // The two flags are captured by the delegate and read back by the polling
                        // loop below.
                        _ = Application.Current.Dispatcher.InvokeAsync(async delegate
                        {
                            try
                            {
                                // Needs a DialogHost with the identifier "PrivacyPolicy" in the
                                // visual tree. Only a result of true continues; false, null or any
                                // other value cancels.
                                object dialogResult = await DialogHost.Show(new PrivacyPolicyDeleteRecodringsDialog(), "PrivacyPolicy");

                                if (dialogResult is bool choice)
                                {
                                    if (choice)
                                    {
                                        wantToContinue = true;
                                    }
                                }
                            }
                            finally
                            {
                                // Set even when the dialog throws, so the polling loop always
                                // ends. wantToContinue then stays false and the save is cancelled.
                                receivedAnswer = true;
                            }
                        });

                        //Wait for the dialog to be closed
                        while (!receivedAnswer)
                        {
                            // Polls every 100 ms on the thread-pool thread until the dialog
                            // closes.
                            await Task.Delay(100);
                        }

                        if (!wantToContinue)
                        {
                            // Cancelling leaves through the finally below, which clears
                            // IsSavingResponse. PrivacyPolicyCompleted stays false, so the user
                            // can change the answer and press OK again.
                            return;
                        }
                    }

                }


                if (UseOfSpeechRecognitionGroupResponse == null)
                {
                    // Speech recognition has no checkbox here, so its response is always saved as
                    // accepted.
                    var response = true;
                    logger.LogInformation(
                        $"Saves response for {nameof(PrivacyPolicies.UseOfSpeechRecognition)} - " +
                        $"Policy id: {PrivacyPolicies.UseOfSpeechRecognition.Id}, " +
                        $"Text id: {ShownUseOfSpeechRecognitionText.Id}, " +
                        $"Response: {response}");
                    // Sends the policy id, the answer, and the id of the text actually shown, so
                    // the server knows which language version was accepted.
                    await masterClient.UpdatePrivacyPolicyUserResponseAsync(PrivacyPolicies.UseOfSpeechRecognition.Id, response, ShownUseOfSpeechRecognitionText.Id);
                }
                else
                {
                    logger.LogInformation(
                        $"Will not save response for {nameof(PrivacyPolicies.UseOfSpeechRecognition)} - " +
                        $"Policy id: {PrivacyPolicies.UseOfSpeechRecognition.Id}, " +
                        $"Text id: {ShownUseOfSpeechRecognitionText.Id}, " +
                        $"The response is controlled by the group: {UseOfSpeechRecognitionGroupResponse.GroupName}");
                }

                if (DataForPersonalUsageGroupResponse == null)
                {
                    logger.LogInformation(
                        $"Saves response for {nameof(PrivacyPolicies.DataForPersonalUsage)} - " +
                        $"Policy id: {PrivacyPolicies.DataForPersonalUsage.Id}, " +
                        $"Text id: {ShownDataForPersonalUsageText.Id}, " +
                        $"Response: {DataForPersonalUsageAcceptance}");
                    // Stores the personal-usage checkbox value together with the id of the shown
                    // text.
                    await masterClient.UpdatePrivacyPolicyUserResponseAsync(PrivacyPolicies.DataForPersonalUsage.Id, DataForPersonalUsageAcceptance, ShownDataForPersonalUsageText.Id);
                }
                else
                {
                    logger.LogInformation(
                        $"Will not save response for {nameof(PrivacyPolicies.DataForPersonalUsage)} - " +
                        $"Policy id: {PrivacyPolicies.DataForPersonalUsage.Id}, " +
                        $"Text id: {ShownDataForPersonalUsageText.Id}, " +
                        $"The response is controlled by the group: {DataForPersonalUsageGroupResponse.GroupName}");
                }

                if (DataToImproveTheSystemGroupResponse == null)
                {
                    logger.LogInformation(
                        $"Saves response for {nameof(PrivacyPolicies.DataToImproveTheSystem)} - " +
                        $"Policy id: {PrivacyPolicies.DataToImproveTheSystem.Id}, " +
                        $"Text id: {ShownDataToImproveTheSystemText.Id}, " +
                        $"Response: {DataToImproveTheSystemAcceptance}");
                    // Stores the improvement checkbox value. It can only be true when personal
                    // usage is true.
                    await masterClient.UpdatePrivacyPolicyUserResponseAsync(PrivacyPolicies.DataToImproveTheSystem.Id, DataToImproveTheSystemAcceptance, ShownDataToImproveTheSystemText.Id);
                }
                else
                {
                    logger.LogInformation(
                        $"Will not save response for {nameof(PrivacyPolicies.DataToImproveTheSystem)} - " +
                        $"Policy id: {PrivacyPolicies.DataToImproveTheSystem.Id}, " +
                        $"Text id: {ShownDataToImproveTheSystemText.Id}, " +
                        $"The response is controlled by the group: {DataToImproveTheSystemGroupResponse.GroupName}");

                }

                // Reached only when no call failed. If one call throws, the later ones are
                // skipped, while earlier ones are already stored.
                PrivacyPolicyCompleted = true;
            }
            catch (Exception e)
            {
                // The full exception text is exposed to the view; completion stays false.
                UploadError = e.ToString();
                logger.LogError(e, "Failed to save the privacy policy responses");
            }
            finally
            {
                // Always cleared, which also re-enables OK through the setter.
                IsSavingResponse = false;
            }
        }

        /// <summary>
        /// Read straight from UserInformation. Change notifications come from the handler set up in
        /// the constructor.
        /// </summary>
        public bool DevelopmentMode => userInformation.DevelopmentMode;

        /// <summary>
        /// Created in the constructor. The setters above call InvokeCanExecuteChanged on it
        /// whenever an input to canExecute changes.
        /// </summary>
        public RelayCommand OkCommand{ get; }

    }
}
