/*
 * View model for the crash report window. The constructor wires up the commands and starts
 * LoadCrashReport on a background task. LoadCrashReport reads and validates the report file, fills
 * the display properties, downloads the privacy policies, appends the company information to the
 * crash report texts, and selects a default language. Send runs on a background task: it prepares
 * the report, writes it to the send queue, tries the upload, and takes it off the queue only on
 * success. The loaded crashReport and privacyPolicies fields are shared by all of these steps.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Mibevex.Sun.CrashReport.Logic;

public class MainWindowViewModel : BaseNotifyPropertyChanged
{
    private string? _CrashTime;
    private string? _Username;
    private string? _Version;
    private string? _ErrorMessage;
    /// <summary>
    /// Both send options start as true, so the log file and system information are included unless
    /// the user unticks them.
    /// </summary>
    private bool _SendLogFile = true;
    private string? _LogFile;
    private bool _SendSystemInformations = true;
    private string? _SystemInformations;
    private bool _IsSending;
    private bool _IsLoading;
    private bool _SendingDone;
    private bool _IsSuccessfullySent;
    private List<string> _PrivacyPolicyLanguages = new List<string>();
    private string _SelectedPrivacyPolicyLanguage = "";
    private LatestPrivacyPolicyText? _ShownCrashReportText;

    public string? CrashTime { get => _CrashTime; set => SetField(ref _CrashTime, value); }
    public string? Username { get => _Username; set => SetField(ref _Username, value); }
    public string? Version { get => _Version; set => SetField(ref _Version, value); }
    public string? ErrorMessage { get => _ErrorMessage; set => SetField(ref _ErrorMessage, value); }
    public bool SendLogFile { get => _SendLogFile; set => SetField(ref _SendLogFile, value); }
    public string? LogFile { get => _LogFile; set => SetField(ref _LogFile, value); }
    public bool SendSystemInformations { get => _SendSystemInformations; set => SetField(ref _SendSystemInformations, value); }
    public string? SystemInformations { get => _SystemInformations; set => SetField(ref _SystemInformations, value); }

    public bool IsSending { get => _IsSending; set => SetField(ref _IsSending, value); }
    public bool IsLoading { get => _IsLoading; set => SetField(ref _IsLoading, value); }
    public bool IsSendingDone { get => _SendingDone; set => SetField(ref _SendingDone, value); }
    public bool IsSuccessfullySent { get => _IsSuccessfullySent; set => SetField(ref _IsSuccessfullySent, value); }

    public List<string> PrivacyPolicyLanguages { get => _PrivacyPolicyLanguages; set => SetField(ref _PrivacyPolicyLanguages, value); }
    /// <summary>
    /// The field is set before the lookup because the lookup reads SelectedPrivacyPolicyLanguage.
    /// If no text exists for the language, the text already shown stays in place.
    /// </summary>
    public string SelectedPrivacyPolicyLanguage { get => _SelectedPrivacyPolicyLanguage; set { SetField(ref _SelectedPrivacyPolicyLanguage, value); ShownCrashReportText = PrivacyPolicyHelper.TryGetPrivacyPolicy(privacyPolicies?.CrashReport?.Texts, SelectedPrivacyPolicyLanguage) ?? ShownCrashReportText; } }
    public LatestPrivacyPolicyText? ShownCrashReportText { get => _ShownCrashReportText; set => SetField(ref _ShownCrashReportText, value); }

    private readonly string crashReportFile;
    private readonly CrashReportSender sender;
    private readonly CrashReportQueueController crashReportQueueController;
    private readonly IMasterClient masterClient;
    private readonly ILogger<MainWindowViewModel> logger;

    private Shared.Model.CrashReport? crashReport;
    private LatestPrivacyPolicies? privacyPolicies;

    public MainWindowViewModel(string crashReportFile, CrashReportSender sender, CrashReportQueueController crashReportQueueController, IMasterClient masterClient, ILogger<MainWindowViewModel> logger)
    {
        this.crashReportFile = crashReportFile;
        this.sender = sender;
        this.crashReportQueueController = crashReportQueueController;
        this.masterClient = masterClient;
        this.logger = logger;

        OpenLogFileCommand = new RelayCommand(o => OpenLogFile());
        CancelCommand = new RelayCommand(o => Application.Current?.Shutdown());
        SendCommand = new RelayCommand(o => Send());

        // IsLoading is set before the load starts so the window shows the loading state right
        // away. LoadCrashReport then runs on a thread-pool thread.
        IsLoading = true;
        Task.Run(async () => await LoadCrashReport(crashReportFile));
    }

    public async Task LoadCrashReport(string crashReportFile)
    {
        crashReport = await CrashReportFileReader.ReadCrashReportFile(crashReportFile, logger);

        if (crashReport == null)
        {
            MessageBox.Show("Den valgte fejl rapport er ugyldig.", "Ugyldig fejl rapport", MessageBoxButton.OK, MessageBoxImage.Error);
            // The shutdown goes through the dispatcher because this code runs on a background
            // thread, not the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() => Application.Current?.Shutdown()));
            return;
        }

        Username = crashReport.Username;
        // The version is shown in Major.Minor.Build.Revision order, for example 1.2.3.4.
        Version = $"{crashReport.Version.Major}.{crashReport.Version.Minor}.{crashReport.Version.Build}.{crashReport.Version.Revision}";
        CrashTime = crashReport.CrashTimeUtc.ToLocalTime().ToString("r");

        ErrorMessage = crashReport.ErrorMessage;
        if (crashReport.OptionalInformation != null)
        {
            if (crashReport.OptionalInformation.ContainsKey("SystemInformation"))
                SystemInformations = crashReport.OptionalInformation["SystemInformation"];

            string? directory = Path.GetDirectoryName(crashReportFile);
            // The "FILE:Log" entry is resolved relative to the crash report's own folder.
            if (directory != null && crashReport.OptionalInformation.ContainsKey("FILE:Log"))
                LogFile = Path.Combine(directory, crashReport.OptionalInformation["FILE:Log"]);
        }

        try
        {
            privacyPolicies = await masterClient.GetLatestPrivacyPoliciesAsync();
            PrivacyPolicyLanguages = privacyPolicies?.CrashReport?.Texts?.Select(x => x.Language).ToList() ?? new List<string>();
            if (PrivacyPolicyLanguages.Count > 0)
            {
                // AppendText changes the downloaded texts in place, so it runs once per load,
                // before the default text is selected.
                AppendText(privacyPolicies?.CrashReport, privacyPolicies?.CompanyInformation);
                LatestPrivacyPolicyText? defaultPrivacyPolicy = PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(privacyPolicies?.CrashReport?.Texts);
                if (defaultPrivacyPolicy != null)
                    SelectedPrivacyPolicyLanguage = defaultPrivacyPolicy.Language;
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Failed to download the privacy policy");
            MessageBox.Show("Kunne ikke hente privatlivspolitikken" + Environment.NewLine + Environment.NewLine + exception.ToString(), "Kunne ikke hente privatlivspolitikken", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        // This runs whether or not the policy download succeeded, so the loading state always ends
        // once a valid report is loaded.
        IsLoading = false;
    }

    private void OpenLogFile()
    {
        if (!string.IsNullOrWhiteSpace(LogFile) && File.Exists(LogFile))
        {
            CrashReportApplication.OpenFile(LogFile);
            return;
        }

        // A non-null crashReport has already passed the reader's check that OptionalInformation is
        // not null, so no null check is needed here. The inline log text is written to a new
        // temporary .txt file and opened.
        if (crashReport != null && crashReport.OptionalInformation.ContainsKey("Log"))
        {
            string file = Path.GetTempFileName() + ".txt";
            File.WriteAllText(file, crashReport.OptionalInformation["Log"]);
            CrashReportApplication.OpenFile(file);
            return;
        }
    }

    private void Send()
    {
        if (crashReport == null)
        {
            logger.LogInformation("Failed to send crash report, crash report is null");
            return;
        }

        string? crashReportDirectory = Path.GetDirectoryName(crashReportFile);
        if (crashReportDirectory == null)
        {
            logger.LogInformation("Failed to send crash report, failed to find the crashReportFile directory. Crash report file: " + crashReportFile);
            return;
        }

        IsSending = true;

        // From here on the work runs off the UI thread, and IsSending stays true until the finally
        // block.
        Task.Run(async () =>
        {
            await Task.Delay(100);

            try
            {
                await PrepareCrashReport.ForSending(crashReport, crashReportDirectory, SendLogFile, SendSystemInformations);
                // The report is queued before the upload, so a failed upload leaves it on disk for
                // a later SendQueue run. A successful upload removes it again.
                crashReportQueueController.Enqueue(crashReport);

                bool isSuccessfullySent = await sender.TrySend(crashReport);
                IsSuccessfullySent = isSuccessfullySent;

                if (IsSuccessfullySent)
                    crashReportQueueController.RemoveFromQueue(crashReport);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to send crash report");
                IsSuccessfullySent = false;
            }
            finally
            {
                // These are set in every case, so the window always leaves the sending state and
                // shows a result.
                IsSending = false;
                IsSendingDone = true;
            }
        });
    }

    /// <summary>
    /// Appends to each crash report text the company information text in the same language, or the
    /// default company text if that language has none, joined with "&lt;br/&gt;". Nothing changes
    /// if either collection is null or empty.
    /// </summary>
    private static void AppendText(LatestPrivacyPolicy? texts, LatestPrivacyPolicy? append)
    {
        if (texts == null)
            return;
        if (texts.Texts.Count == 0)
            return;

        if (append == null)
            return;
        if (append.Texts.Count == 0)
            return;

        foreach (var text in texts.Texts)
        {
            LatestPrivacyPolicyText? textToAppend = PrivacyPolicyHelper.TryGetPrivacyPolicy(append.Texts, text.Language) ?? PrivacyPolicyHelper.TryGetDefaultPrivacyPolicy(append.Texts);
            if (textToAppend != null)
                text.Text = text.Text + "<br/>" + textToAppend.Text;
        }
    }

    /// <summary>
    /// The three commands are created once in the constructor and bound by the window.
    /// </summary>
    public RelayCommand OpenLogFileCommand { get; }
    public RelayCommand SendCommand { get; }
    public RelayCommand CancelCommand { get; }
}
