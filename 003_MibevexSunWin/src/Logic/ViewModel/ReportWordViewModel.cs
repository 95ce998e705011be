/*
 * Lets the user record a short spoken sample of a word, play it back or save it as WAV, and send
 * it with an example sentence to the dictionary backend as a missing-word report. Recording runs
 * on a background task that keeps the microphone open while RecordingState stays Recording, and
 * raw PCM bytes collect in recordedAudio, which playback, saving and sending each rewind and copy.
 * Any PropertyChanged from the recognizer manager or online client schedules a check, delayed by
 * two seconds, of whether reporting is allowed; the first check that reaches the backend also
 * downloads the privacy policies, which are reformatted whenever the UI language changes. Sending
 * wraps the audio in a WAV header, passes it to recognizeFromMemoryStream under a new session id,
 * then posts the report and clears the form.
 */
using Mibevex.AudioIn;
using Mibevex.AudioIn.UI;
using Mibevex.DictionaryBackend.ApiClient;
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Mibevex.SunWin.Logic.ViewModel;

public class ReportWordViewModel : ViewModelBase
{
    public VolumeMeterVM VolumeMeterVM { get; } = new();
    /// <summary>
    /// 16-bit mono PCM at the default sample rate; the microphone bytes carry no header, so this
    /// format is what playback, saving and sending use to interpret them.
    /// </summary>
    private readonly WaveFormat format = new(Constants.DefaultSampleRate, 16, 1);

    /// <summary>
    /// Moves NotStarted, InitializingRecording, Recording, StopsRecording and back to NotStarted;
    /// StopsRecording only tells the loop in StartRecordingAsync to end, and that method's finally
    /// block sets NotStarted.
    /// </summary>
    ReportWordRecordingState _RecordingState;

    public ReportWordRecordingState RecordingState
    {
        get => _RecordingState;
        set => SetField(ref _RecordingState, value);
    }

    bool _IsSendingReport;

    public bool IsSendingReport
    {
        get => _IsSendingReport;
        set => SetField(ref _IsSendingReport, value);
    }

    bool _CanReportWordForRecognizer = false;

    public bool CanReportWordForSelectedRecognizer
    {
        get => _CanReportWordForRecognizer;
        set => SetField(ref _CanReportWordForRecognizer, value);
    }

    string _WordToReport = "";

    public string WordToReport
    {
        get => _WordToReport;
        set
        {
            // Besides refreshing the send command, editing the word clears
            // SuccessfullyReportedWord so the notice for an earlier report goes away.
            SetField(ref _WordToReport, value);
            ReportWordCommand.InvokeCanExecuteChanged();
            SuccessfullyReportedWord = null;
        }
    }

    string _Comment = "";

    public string Comments
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }


    LatestPrivacyPolicyText? _ShownPrivacyPolicyLanguage;

    public LatestPrivacyPolicyText? ShownPrivacyPolicyLanguage
    {
        get => _ShownPrivacyPolicyLanguage;
        set => SetField(ref _ShownPrivacyPolicyLanguage, value);
    }

    List<LatestPrivacyPolicyText> _PrivacyPolicyLanguages = [];

    public List<LatestPrivacyPolicyText> PrivacyPolicyLanguages
    {
        get => _PrivacyPolicyLanguages;
        set => SetField(ref _PrivacyPolicyLanguages, value);
    }

    string _PrivacyPolicyDate = "";

    public string PrivacyPolicyDate
    {
        get => _PrivacyPolicyDate;
        set => SetField(ref _PrivacyPolicyDate, value);
    }

    string _ExampleSentence = "";

    public string ExampleSentence
    {
        get => _ExampleSentence;
        set
        {
            SetField(ref _ExampleSentence, value);
            ReportWordCommand.InvokeCanExecuteChanged();
        }
    }

    string _Misrecognition = "";

    public string Misrecognition
    {
        get => _Misrecognition;
        set
        {
            SetField(ref _Misrecognition, value);
            ReportWordCommand.InvokeCanExecuteChanged();
        }
    }

    string? _SuccessfullyReportedWord;

    public string? SuccessfullyReportedWord
    {
        get => _SuccessfullyReportedWord;
        set => SetField(ref _SuccessfullyReportedWord, value);
    }

    /// <summary>
    /// All six conditions must hold; Comments and Misrecognition are optional and not checked. For
    /// example, a word and sentence with zero recorded bytes gives false.
    /// </summary>
    public bool CanSendWordReport =>
        CanReportWordForSelectedRecognizer &&
        !_IsSendingReport &&
        RecordingState == ReportWordRecordingState.NotStarted &&
        !string.IsNullOrWhiteSpace(WordToReport) &&
        !string.IsNullOrWhiteSpace(ExampleSentence) &&
        recordedAudio.Length > 0L;

    public RelayCommand ReportWordCommand { get; }

    public RelayCommand StartRecordingCommand { get; }

    public RelayCommand StopRecordingCommand { get; }

    public RelayCommand PlaybackRecordingCommand { get; }

    public RelayCommand StopPlaybackRecordingCommand { get; }

    public RelayCommand SaveRecordingToFileCommand { get; }

    bool _IsPlayingAudio;

    public bool IsPlayingAudio
    {
        get => _IsPlayingAudio;
        private set
        {
            SetField(ref _IsPlayingAudio, value);
            PlaybackRecordingCommand.InvokeCanExecuteChanged();
            StopPlaybackRecordingCommand.InvokeCanExecuteChanged();
            StartRecordingCommand.InvokeCanExecuteChanged();
        }
    }

    private readonly IDictionaryBackendClient dictionaryBackendClient;
    private readonly IMasterClient masterClient;
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly OnlineClient onlineClient;
    private readonly UserInformation userInformation;
    private readonly ValidateMicrophone validateMicrophone;
    private readonly RecognizeFromMemoryStream recognizeFromMemoryStream;
    private LatestPrivacyPolicies? latestPrivacyPolicies;
    private bool companyInformationAppended;
    private readonly ILogger<ReportWordViewModel> logger;

    /// <summary>
    /// Headerless PCM in the format above; a new stream replaces it at each recording start and
    /// after a successful send instead of being truncated.
    /// </summary>
    private MemoryStream recordedAudio = new();

    /// <summary>
    /// Guards the NotStarted to InitializingRecording step so two concurrent StartRecordingAsync
    /// calls cannot both begin recording.
    /// </summary>
    private SemaphoreSlim recordingLock = new(1);
    private IMicrophone? microphone;
    private RawSourceWaveStream? audioStream;
    private AudioOut audioOut = new();
    /// <summary>
    /// Replaced each time a check is scheduled, so the previous pending check can be cancelled;
    /// canSendWordReportLock makes the cancel-and-replace atomic.
    /// </summary>
    private CancellationTokenSource canSendWordReportCancellationToken = new();
    private object canSendWordReportLock = new();

    public ReportWordViewModel(IDictionaryBackendClient dictionaryBackendClient, IMasterClient masterClient, RecognizerModelManager recognizerModelManager, OnlineClient onlineClient, UserInformation userInformation, ValidateMicrophone validateMicrophone, RecognizeFromMemoryStream recognizeFromMemoryStream, ILogger<ReportWordViewModel> logger)
    {
        this.dictionaryBackendClient = dictionaryBackendClient;
        this.masterClient = masterClient;
        this.recognizerModelManager = recognizerModelManager;
        this.onlineClient = onlineClient;
        this.userInformation = userInformation;
        this.validateMicrophone = validateMicrophone;
        this.recognizeFromMemoryStream = recognizeFromMemoryStream;
        this.logger = logger;

        ReportWordCommand = new RelayCommand(
            _ => SendReport(),
            _ => CanSendWordReport
        );

        // StartRecordingAsync does not return until recording ends, so it runs on the thread pool
        // and the task is discarded.
        StartRecordingCommand = new RelayCommand(
            _ => _ = Task.Run(StartRecordingAsync),
            _ => RecordingState == ReportWordRecordingState.NotStarted
        );

        StopRecordingCommand = new RelayCommand(
            _ => StopRecording(),
            _ => RecordingState != ReportWordRecordingState.NotStarted
        );

        PlaybackRecordingCommand = new RelayCommand(
            _ => PlaybackRecording(),
            _ => RecordingState == ReportWordRecordingState.NotStarted && !IsPlayingAudio && recordedAudio.Length > 0L
        );

        StopPlaybackRecordingCommand = new RelayCommand(
            _ => StopPlaybackRecording(),
            _ => IsPlayingAudio
        );

        SaveRecordingToFileCommand = new RelayCommand(
            _ => SaveRecordingToFile(),
            _ => RecordingState == ReportWordRecordingState.NotStarted && recordedAudio.Length > 0L
        );

        // Every property change on either object schedules a recheck; the delay in
        // UpdateCanReportWordForRecognizer collapses bursts into one.
        recognizerModelManager.PropertyChanged += (_, _) => UpdateCanReportWordForRecognizer();
        onlineClient.PropertyChanged += (_, _) => UpdateCanReportWordForRecognizer();


        // A language change re-selects the shown policy text and reformats the release date.
        WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.PropertyChanged += LanguageChanged;
    }

    private void LanguageChanged(object? sender, PropertyChangedEventArgs e) => UpdatePrivacyPolicyText();

    private void UpdatePrivacyPolicyText()
    {
        // Returns without changes until the policies have been downloaded by
        // UpdateCanReportWordForSelectedRecognizerAsync.
        var texts = latestPrivacyPolicies?.ReportWord?.Texts;
        if (latestPrivacyPolicies is null || latestPrivacyPolicies.ReportWord is null || texts is null)
        {
            return;
        }

        // The release date uses the "G" general date and time pattern of the current UI language.
        var culture = new System.Globalization.CultureInfo(Mibevex.Sun.CrashReport.View.Localization.LocalizationProvider.GetCurrentLanguage());
        PrivacyPolicyDate = latestPrivacyPolicies.ReportWord.Released.ToString("G", culture);
        // A new list is built so SetField sees a new reference and raises PropertyChanged.
        PrivacyPolicyLanguages = [.. texts];

        var defaultPrivacyPolicy = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(latestPrivacyPolicies.ReportWord.Texts);
        if (defaultPrivacyPolicy is not null)
        {
            // AppendText changes the policy text objects in place, so the flag keeps the company
            // text from being added again on every language change.
            if (!companyInformationAppended)
            {
                AppendText(latestPrivacyPolicies.ReportWord, latestPrivacyPolicies.CompanyInformation);
                companyInformationAppended = true;
            }
            ShownPrivacyPolicyLanguage = defaultPrivacyPolicy;
        }
    }

    /// <summary>
    /// For each policy language, appends the company text in the same language, or the default
    /// company text if that language is absent, separated by an HTML line break. Nothing changes if
    /// there is no company information or it has no texts.
    /// </summary>
    private static void AppendText(LatestPrivacyPolicy texts, LatestPrivacyPolicy? append)
    {
        if (append is null)
        {
            return;
        }

        if (append.Texts.Count == 0)
        {
            return;
        }

        foreach (var text in texts.Texts)
        {
            var languageTextToAppend =
                PrivacyPolicyHelper.TryGetPrivacyPolicy(append.Texts, text.Language) ??
                PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(append.Texts);

            if (languageTextToAppend is not null)
            {
                text.Text = text.Text + "<br/>" + languageTextToAppend.Text;
            }
        }
    }

    /// <summary>
    /// Each call cancels the previously scheduled check and starts a new one, so the check runs
    /// only after two seconds without another call. For example, three events 0.5 s apart produce
    /// one check, two seconds after the last event.
    /// </summary>
    private void UpdateCanReportWordForRecognizer()
    {
        CancellationToken cancellationToken;
        lock (canSendWordReportLock)
        {
            canSendWordReportCancellationToken.Cancel();
            canSendWordReportCancellationToken = new CancellationTokenSource();
            cancellationToken = canSendWordReportCancellationToken.Token;
        }

        _ = Task.Run(async () =>
        {
            try
            {
                // Cancellation here means a newer call has replaced this one, so this run ends
                // quietly.
                await Task.Delay(TimeSpan.FromSeconds(2), cancellationToken);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            try
            {
                // If a newer call cancels the backend request partway through, the resulting
                // exception lands in the catch below, logs an error and leaves the flag false
                // until the newer check sets it.
                await UpdateCanReportWordForSelectedRecognizerAsync(cancellationToken);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Word report check failed");

                CanReportWordForSelectedRecognizer = false;
            }

            if (CanReportWordForSelectedRecognizer)
            {
                logger.LogInformation("Can send word reports for the current selected recognizer");
            }
            else
            {
                logger.LogInformation("Can not send word reports for the current selected recognizer");
            }
        });
    }

    private async Task UpdateCanReportWordForSelectedRecognizerAsync(CancellationToken cancellationToken)
    {
        logger.LogInformation("Starts checking if we can send word reports for the current selected recognizer");
        // Cleared first, so reporting stays disabled while the check is running.
        CanReportWordForSelectedRecognizer = false;

        var currentRecognizerBuildId = recognizerModelManager.SelectedLiveRecognizerModel?.Id;

        logger.LogInformation("Is Connected To Server: {isConnectedToServer}", onlineClient.IsConnectedToServer);
        logger.LogInformation("Is logged in: {isLoggedIn}", onlineClient.IsLoggedIn);
        logger.LogInformation("Is Online recognizer: {isOnlineRecognizer}", recognizerModelManager.SelectedLiveRecognizerModel?.IsOnline);
        logger.LogInformation("Current selected recognizer build: {recognizerBuildId}", currentRecognizerBuildId);

        // Needs a server connection, a logged-in user and a selected recognizer that is online and
        // has an id; a null IsOnline counts as not online.
        if (onlineClient.IsConnectedToServer == false ||
            onlineClient.IsLoggedIn == false ||
            recognizerModelManager.SelectedLiveRecognizerModel?.IsOnline != true ||
            currentRecognizerBuildId is null)
        {
            logger.LogInformation("Cannot report word for the selected recognizer");
            CanReportWordForSelectedRecognizer = false;
            return;
        }

        /** We have a selected recognier with a valid build id. We need to check if the build id exists in the dictionary backend. */
        logger.LogInformation("Checks if the selected recognizer exists in the dictionary backend");
        var result = await dictionaryBackendClient.DoesBuildExistAsync(currentRecognizerBuildId.Value, cancellationToken);
        logger.LogInformation("Response from the dictionary backend: {@build}", result);

        // The backend must confirm the build exists and also return its record.
        CanReportWordForSelectedRecognizer = result.Exists && result.RecognizerBuild is not null;

        // The policies are fetched at most once per view model, and only after the preconditions
        // above have passed.
        if (latestPrivacyPolicies is null)
        {
            logger.LogInformation("Downloads the latest privacy policy for reporting words");
            latestPrivacyPolicies = await masterClient.GetLatestPrivacyPoliciesAsync(cancellationToken);
            
            UpdatePrivacyPolicyText();
        }
    }

    private void SendReport()
    {
        // Set before the background task starts and cleared at its end whatever the outcome.
        IsSendingReport = true;

        _ = Task.Run(async () =>
        {
            try
            {
                if (recognizerModelManager.SelectedLiveRecognizerModel is null)
                {
                    throw new Exception("Cannot report word, not recognizer have been selected");
                }

                if (!onlineClient.IsLoggedIn)
                {
                    throw new Exception("Cannot report word, not logged in");
                }

                logger.LogInformation("Sends reported audio to the master server");

                // Recording left the position at the end, so it must be rewound before copying.
                recordedAudio.Position = 0;
                var reportedAudio = new MemoryStream();
                // WaveFileWriter puts a RIFF header in front of the raw bytes; Flush writes the
                // header lengths so WaveFileReader can parse the stream while the writer is still
                // open.
                using var writer = new WaveFileWriter(reportedAudio, format);
                recordedAudio.CopyTo(writer);
                writer.Flush();
                reportedAudio.Position = 0;

                var audioReader = new WaveFileReader(reportedAudio);
                // One id links the recognition run and the report. The clip is the whole session,
                // so start and word times are zero and the length is the clip's total time.
                var masterSessionId = Guid.NewGuid();

                await recognizeFromMemoryStream.Run(audioReader, masterSessionId);


                // Comment and Misrecognition entries are added only when they are not blank.
                var additionalInformation = new Dictionary<string, string>();

                if (!string.IsNullOrWhiteSpace(Comments))
                {
                    additionalInformation.Add("Comment", Comments);
                }

                if (!string.IsNullOrWhiteSpace(Misrecognition))
                {
                    additionalInformation.Add("Misrecognition", Misrecognition);
                }

                var report = new CreateReportDTO()
                {
                    RecognizerId = recognizerModelManager.SelectedLiveRecognizerModel.Id,
                    AdditionalInformation = additionalInformation,
                    ReportType = ReportType.Missing,
                    Sentence = ExampleSentence,
                    Word = WordToReport.Trim(),
                    UserName = onlineClient.UserName,
                    UtcTime = DateTime.UtcNow,
                    MasterSessionId = masterSessionId,
                    StartTimeInMasterSession = TimeSpan.Zero,
                    LengthInMasterSession = audioReader.TotalTime,
                    WordTimeInMasterSession = TimeSpan.Zero
                };

                logger.LogInformation("Sends report to the server: {@report}", report);

                await dictionaryBackendClient.CreateAsync(report);

                // The trimmed word is captured before the fields are cleared.
                var tempWord = WordToReport.Trim();
                // A new buffer drops the sent take; clearing the sentence and word also refreshes
                // the send command.
                recordedAudio = new();
                ExampleSentence = "";
                WordToReport = "";
                Comments = "";
                Misrecognition = "";
                // Must come after WordToReport is cleared, because that setter resets
                // SuccessfullyReportedWord to null.
                SuccessfullyReportedWord = tempWord;
            }
            catch (Exception e)
            {
                // Any failure, including the precondition exceptions above, shows the full
                // exception text; the form fields are kept so the user can try again.
                logger.LogError(e, "Failed to send report to server");
                MessageBox.Show(Localize.Value<string>("ReportWordView.ReportFailed.Message") + "\r\n" + e.ToString(), Localize.Value<string>("ReportWordView.ReportFailed.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            IsSendingReport = false;
        });
    }

    private async Task StartRecordingAsync()
    {
        // A cheap check without the lock, then a second check under the lock, so only one caller
        // moves the state out of NotStarted.
        if (RecordingState != ReportWordRecordingState.NotStarted)
        {
            return;
        }

        await recordingLock.WaitAsync();

        try
        {
            if (RecordingState != ReportWordRecordingState.NotStarted)
            {
                return;
            }

            RecordingState = ReportWordRecordingState.InitializingRecording;
        }
        finally
        {
            recordingLock.Release();
        }


        logger.LogInformation("Executing command: Start recording report audio");

        // A fresh buffer discards the previous take; the send command is refreshed because the
        // length is now zero.
        recordedAudio = new();
        ReportWordCommand.InvokeCanExecuteChanged();

        try
        {
            try
            {
                // Without a selected or attached input device, validateMicrophone handles the case
                // and the method returns; the finally block below still resets the state.
                if (userInformation.SelectedMicrophone == null || AudioInputs.DeviceCount() == 0)
                {
                    validateMicrophone.IsMicrophoneAvailable();
                    return;
                }

                microphone = new Microphone(Constants.DefaultMicrophoneSettings, userInformation.SelectedMicrophone.InputDeviceNumber);
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "Failed to start recording report audio, could not create the microphone");
                MessageBox.Show(string.Format(Localize.Value<string>("LiveRecognition.FailedToConnectToMicrophone.Message"), e.ToString()), Localize.Value<string>("LiveRecognition.FailedToConnectToMicrophone.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The handlers are attached before StartRecording so the first audio buffers are
            // captured.
            VolumeMeterVM.SetVolumeMeterSource(microphone);
            VolumeMeterVM.Start();
            microphone.OnAudioInputStopped += Microphone_OnAudioInputStopped;
            microphone.OnRawAudioAvailable += Microphone_OnRawAudioAvailable;
            microphone.StartRecording();
            RecordingState = ReportWordRecordingState.Recording;

            // Polls every 250 ms; StopRecording or a dropped device sets StopsRecording, so
            // stopping can take up to 250 ms to take effect.
            while (RecordingState == ReportWordRecordingState.Recording)
            {
                await Task.Delay(250);
            }
        }
        finally
        {
            // Runs on every exit from the outer try, including the early returns, so the meter
            // stops and the state returns to NotStarted.
            VolumeMeterVM.Stop();

            if (microphone is not null)
            {
                microphone.StopRecording();
                microphone.OnAudioInputStopped -= Microphone_OnAudioInputStopped;
                microphone.OnRawAudioAvailable -= Microphone_OnRawAudioAvailable;
                microphone.Dispose();
            }

            RecordingState = ReportWordRecordingState.NotStarted;
            // The state setter does not refresh commands, so playback and send availability must be
            // refreshed explicitly once recording has ended.
            PlaybackRecordingCommand.InvokeCanExecuteChanged();
            ReportWordCommand.InvokeCanExecuteChanged();
        }
    }

    private void StopRecording()
    {
        logger.LogInformation("User action: Stop microphone recording");
        RecordingState = ReportWordRecordingState.StopsRecording;
    }

    private void Microphone_OnAudioInputStopped(object? sender,
        EventArgs e)
    {
        logger.LogInformation(
            "User action: Microphone suddenly stopped. Did the user unplug the Microphone?");
        RecordingState = ReportWordRecordingState.StopsRecording;
    }

    /// <summary>
    /// Bytes are appended in arrival order; the buffer holds one continuous PCM stream for the
    /// whole take.
    /// </summary>
    private void Microphone_OnRawAudioAvailable(object? sender, byte[] e)
    {
        recordedAudio.Write(e);
    }

    private void PlaybackRecording()
    {
        logger.LogInformation("User action: Play audio");

        // Repeats the command's guard for calls that bypass CanExecute.
        if (recordedAudio.Length <= 0L || IsPlayingAudio)
        {
            return;
        }

        IsPlayingAudio = true;

        audioStream?.Dispose();
        // Playback reads its own copy, so its position is independent of recordedAudio, which a
        // new recording may replace.
        var memStream = new MemoryStream();

        recordedAudio.Position = 0;
        recordedAudio.CopyTo(memStream);
        memStream.Position = 0;
        audioStream = new RawSourceWaveStream(memStream, format);

        audioOut.PlaySound(audioStream);

        // Polls every 50 ms until playback reaches the end, then clears IsPlayingAudio on the UI
        // thread, since its setter refreshes commands. If StopPlaybackRecording nulls the stream,
        // both sides are null and the loop ends.
        _ = Task.Run(async () =>
        {
            while (audioStream?.Position != audioStream?.Length)
            {
                await Task.Delay(50);
            }

            Application.Current?.Dispatcher?.Invoke((() =>
            {
                IsPlayingAudio = false;
            }));
        });
    }
    private void StopPlaybackRecording()
    {
        logger.LogInformation("User action: Stop audio playback");
        // Output is stopped before the stream it reads from is disposed.
        audioOut.Stop();
        IsPlayingAudio = false;
        audioStream?.Dispose();
        audioStream = null;
    }

    private void SaveRecordingToFile()
    {
        logger.LogInformation("User action: Save audio");

        if (recordedAudio.Length <= 0L)
        {
            return;
        }

        var saveFileDialog = new SaveFileDialog
        {
            Filter = "Waveform Audio File Format (*.wav)|*.wav"
        };

        if (saveFileDialog.ShowDialog() != true)
        {
            return;
        }

        // Nothing is written if the user cancels the dialog.
        logger.LogInformation($"Saves audio to: '{saveFileDialog.FileName}'");

        // The writer adds the WAV header, and disposal at the end of the method completes the
        // file.
        using var writer = new WaveFileWriter(saveFileDialog.FileName, format);
        recordedAudio.Position = 0;
        recordedAudio.CopyTo(writer);
        writer.Flush();
    }

    /// <summary>
    /// Recording lifecycle states; only NotStarted allows starting, playback, saving or sending.
    /// </summary>
    public enum ReportWordRecordingState
    {
        NotStarted,
        InitializingRecording,
        Recording,
        StopsRecording,
    }
}
