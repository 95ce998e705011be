/*
 * Drives the speech bar. It listens to user settings, the online client, the model manager, live
 * recognition, the connection check and the text-field lock, and re-raises their changes as its
 * own property notifications, several of them through the WPF dispatcher. Recognized partial text
 * is parked in textToAnimate, and a loop started in the constructor moves PartialRecognition
 * toward it one word every 100 ms. Executed speech commands and lock messages become notifications
 * that RunSpeechCommandNotificationsAsync expires after a delay, each new run cancelling the one
 * before. ToggleRecognizerCommand forwards to the start or stop command, whichever can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.AudioIn.UI;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechbarViewModel : ViewModelBase, ILockNotifier
{
    // Værten for dev-serveren.
    private const string DevServerHost = "preview.speech.example";

    private bool _ShowInfo;
    private string _PartialRecognition = "";
    private string _LangaugeModel = "";
    private string? _LockNotification;
    private List<SpeechActionCommandResult> _ExecutedSpeechCommands = new();
    /// <summary>
    /// Token source of the notification timer currently running. Each run replaces it and cancels
    /// the previous one, and Pause and Clear cancel it.
    /// </summary>
    private CancellationTokenSource? speechCommandNotificationCts;

    private readonly UserInformation userInformation;
    private readonly TextFieldLockService textFieldLock;
    private readonly LiveRecognition liveRecognition;
    private readonly RecognizerModelManager modelManager;
    private readonly OnlineClient onlineClient;
    private readonly Mibevex.Sun.Shared.Model.ConnectionSettings connectionSettings;

    /// <summary>
    /// Latest text from the recognizer. The recognition handler writes it, and the
    /// UpdatePartialRecognition loop on a pool thread reads it once per pass.
    /// </summary>
    private string textToAnimate = "";

    public SpeechbarViewModel(UserInformation userInformation, LiveRecognition liveRecognition, RecognizerModelManager modelManager, VolumeMeterVM VolumeMeterVM, StartRecognizerCommand StartRecognizerCommand, StopRecognizerCommand StopRecognizerCommand, OpenSettingsCommand OpenSettingsCommand, CheckServerConnectionCommand CheckServerConnectionCommand, HelpCommand HelpCommand, LoginCommand LoginCommand, OnlineClient onlineClient, Mibevex.Sun.Shared.Model.ConnectionSettings connectionSettings, TextFieldLockService textFieldLock)
    {
        this.userInformation = userInformation;
        this.textFieldLock = textFieldLock;
        this.liveRecognition = liveRecognition;
        this.modelManager = modelManager;
        this.VolumeMeterVM = VolumeMeterVM;
        this.StartRecognizerCommand = StartRecognizerCommand;
        this.StopRecognizerCommand = StopRecognizerCommand;
        this.OpenSettingsCommand = OpenSettingsCommand;
        this.CheckServerConnectionCommand = CheckServerConnectionCommand;
        this.HelpCommand = HelpCommand;
        this.LoginCommand = LoginCommand;
        this.onlineClient = onlineClient;
        this.connectionSettings = connectionSettings;

        connectionSettings.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(Mibevex.Sun.Shared.Model.ConnectionSettings.Server))
            {
                Application.Current?.Dispatcher.Invoke(() => OnPropertyChanged(nameof(IsDevServer)));
            }
        };

        onlineClient.PropertyChanged += (s, e) =>
        {
            // Every client property change is relayed on the UI thread.
            // ContactAdministratorToGetAccessToModels is re-raised each time because it reads
            // IsLoggedIn.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // The client's UserName is offered here as Username.
                OnPropertyChanged(e.PropertyName == nameof(OnlineClient.UserName) ? nameof(Username) : e.PropertyName);
                OnPropertyChanged(nameof(ContactAdministratorToGetAccessToModels));
            });
        };

        userInformation.PropertyChanged += (s, e) =>
        {
            // Names are relayed unchanged and on the raising thread, so same-named properties here
            // such as OfflineMode and IsWindowTopmost update with no dispatcher.
            OnPropertyChanged(e.PropertyName);
        };

        textFieldLock.LockChanged += TextFieldLock_LockChanged;

        // The command's own names, such as IsCheckingConnection, are relayed, and the access flag
        // is refreshed because it reads IsCheckingConnection.
        CheckServerConnectionCommand.PropertyChanged += (s, e) =>
        {
            OnPropertyChanged(e.PropertyName);
            OnPropertyChanged(nameof(ContactAdministratorToGetAccessToModels));
        };

        modelManager.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(RecognizerModelManager.SelectedLiveRecognizerModel))
            {
                if (modelManager.SelectedLiveRecognizerModel != null)
                {
                    // The info banner appears only when the model name actually changes;
                    // reselecting the same model leaves ShowInfo as it is. With no model selected,
                    // the name is cleared and the banner hidden.
                    if (LangaugeModel != modelManager.SelectedLiveRecognizerModel.Name)
                    {
                        LangaugeModel = modelManager.SelectedLiveRecognizerModel.Name;
                        ShowInfo = true;
                    }
                }
                else
                {
                    LangaugeModel = "";
                    ShowInfo = false;
                }
            }

            if (e.PropertyName == nameof(RecognizerModelManager.IsUpdatingRecognizerModels))
            {
                OnPropertyChanged(nameof(IsUpdatingRecognizerModels));
            }
            OnPropertyChanged(nameof(ContactAdministratorToGetAccessToModels));
            OnPropertyChanged(nameof(IsRecognizerModelSelected));
        };

        // Only PartialRecognition and SpeechActionResults get special handling. Any other name,
        // such as State, is relayed unchanged on the raising thread.
        this.liveRecognition.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(LiveRecognition.PartialRecognition))
            {
                // Partial text is not applied directly; the animation loop picks it up. Either
                // recognition event hides the model info banner.
                textToAnimate = this.liveRecognition.PartialRecognition;
                ShowInfo = false;
            }
            else if (e.PropertyName == nameof(LiveRecognition.SpeechActionResults))
            {
                // An empty target makes the loop blank PartialRecognition on its next pass once
                // final results arrive.
                textToAnimate = "";
                NotifyExecutedSpeechCommands(this.liveRecognition.SpeechActionResults);
                ShowInfo = false;
            }
            else
                OnPropertyChanged(e.PropertyName);
        };

        // Start takes priority: when both commands could run, the toggle starts. The toggle itself
        // is enabled while either one can run.
        ToggleRecognizerCommand = new RelayCommand(o =>
        {
            if (StartRecognizerCommand.CanExecute(o))
                StartRecognizerCommand.Execute(o);
            else if (StopRecognizerCommand.CanExecute(o))
                StopRecognizerCommand.Execute(o);
        }, o => StartRecognizerCommand.CanExecute(o) || StopRecognizerCommand.CanExecute(o));

        // Without these, bindings to the toggle would not re-query its CanExecute when start or
        // stop availability changes.
        this.StartRecognizerCommand.CanExecuteChanged += (e, o) => ToggleRecognizerCommand.InvokeCanExecuteChanged();
        this.StopRecognizerCommand.CanExecuteChanged += (e, o) => ToggleRecognizerCommand.InvokeCanExecuteChanged();

        // The polling loop never returns.
        Task.Run(UpdatePartialRecognition);
    }

    public bool IsInitializing => false;
    public bool OfflineMode => userInformation.OfflineMode;
    public RecognizerState State => liveRecognition.State;
    public string Username => onlineClient.UserName;

    public bool IsWindowTopmost => userInformation.IsWindowTopmost;

    public bool IsLoggedIn => onlineClient.IsLoggedIn;

    public bool IsLoggingIn => LoginCommand.IsLoggingIn;

    public bool IsConnectedToServer => onlineClient.IsConnectedToServer;

    /// <summary>
    /// True når der er forbundet til dev-serveren. Værten (uden port og sti)
    /// sammenlignes uden hensyn til store og små bogstaver.
    /// </summary>
    public bool IsDevServer =>
        string.Equals(
            connectionSettings.Server?.Trim().Split(':', '/')[0],
            DevServerHost,
            StringComparison.OrdinalIgnoreCase);

    public bool IsCheckingConnection => CheckServerConnectionCommand.IsCheckingConnection;

    public bool IsUpdatingRecognizerModels => modelManager.IsUpdatingRecognizerModels;

    public bool IsRecognizerModelSelected => modelManager.SelectedLiveRecognizerModel != null;

    public bool IsRecognitionsLockedToWindow => textFieldLock.IsLocked;

    /// <summary>
    /// True only when no models are listed, no model update, connection check or login is in
    /// progress, and the user is offline or logged in. For example, logged in with zero models and
    /// nothing pending gives true.
    /// </summary>
    public bool ContactAdministratorToGetAccessToModels => modelManager.RecognizerModels.Count() == 0 && modelManager.IsUpdatingRecognizerModels == false && IsCheckingConnection == false && IsLoggingIn == false && IsUpdatingRecognizerModels == false && (OfflineMode || IsLoggedIn);

    public string PartialRecognition
    {
        get => _PartialRecognition;
        set => SetField(ref _PartialRecognition, value);
    }

    public string LangaugeModel
    {
        get => _LangaugeModel;
        set => SetField(ref _LangaugeModel, value);
    }

    public bool ShowInfo
    {
        get => _ShowInfo;
        set => SetField(ref _ShowInfo, value);
    }

    public List<SpeechActionCommandResult> ExecutedSpeechCommands
    {
        get => _ExecutedSpeechCommands;
        set
        {
            SetField(ref _ExecutedSpeechCommands, value);
            OnPropertyChanged(nameof(HasSpeechCommandNotification));
        }
    }


    public string? LockNotification
    {
        get => _LockNotification;
        private set
        {
            SetField(ref _LockNotification, value);
            OnPropertyChanged(nameof(HasSpeechCommandNotification));
        }
    }

    /// <summary>
    /// Each of the two setters raises its own name and also this property's name, so bindings to
    /// this property are notified by them.
    /// </summary>
    public bool HasSpeechCommandNotification
    {
        get => LockNotification != null || ExecutedSpeechCommands.Count > 0;
    }

    public void Show(LockMessage message)
    {
        // The key is "TextFieldLock." followed by the message value's ToString().
        var text = Service.Localize.Value<string>("TextFieldLock." + message.ToString());

        // Meddelelsen skal sættes i UI-tråden
        var dispatcher = Application.Current?.Dispatcher;

        // With no application dispatcher, or when already on the UI thread, the text is set
        // inline. Otherwise Invoke blocks the caller until it is set.
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            ShowLockNotification(text);
        }
        else
        {
            dispatcher.Invoke(() => ShowLockNotification(text));
        }
    }

    private void ShowLockNotification(string text)
    {
        LockNotification = text;
        // The expiry timer runs on the thread pool. Starting it cancels any earlier timer, so the
        // lock text gets a fresh delay.
        Task.Run(RunSpeechCommandNotificationsAsync);
    }

    public void PauseSpeechCommandNotification()
    {
        // Stops the pending expiry without clearing anything, so the current notification stays
        // until it is cleared or replaced.
        speechCommandNotificationCts?.Cancel();
    }

    public void ClearSpeechCommandNotification()
    {
        speechCommandNotificationCts?.Cancel();
        LockNotification = null;
        // Assigning a new list through the setter raises HasSpeechCommandNotification, which is
        // false after this call.
        ExecutedSpeechCommands = new();
    }

    private void NotifyExecutedSpeechCommands(SpeechActionResults SpeechActionResults)
    {
        // Nothing is shown when popups are disabled, when there are no results or commands, or
        // when none of the executed commands has ShowNotificationWhenTriggered set.
        if (userInformation.EnableSpeechCommandPopupNotification == false)
            return;

        if (liveRecognition.SpeechActionResults == null)
            return;

        if (liveRecognition.SpeechActionResults.SpeechCommands.Count <= 0)
            return;

        var speechCommands = liveRecognition.SpeechActionResults.SpeechCommands.Where(x => x.Command.ShowNotificationWhenTriggered).ToList();
        if (speechCommands.Count <= 0)
            return;

        // Only the flagged commands are shown, and they replace any earlier list instead of being
        // appended to it.
        ExecutedSpeechCommands = speechCommands;
        Task.Run(RunSpeechCommandNotificationsAsync);
    }

    /// <summary>
    /// Venter et par sekunder og rejser derefter SpeechCommandNotificationExpired.
    /// Ventetiden er mindst 2,5 sekund og stiger med antallet af kommandoer (højst 3 sekunder ekstra).
    /// Et nyt notifikationskald annullerer den igangværende ventetid og starter forfra.
    /// </summary>
    public async Task RunSpeechCommandNotificationsAsync()
    {
        speechCommandNotificationCts?.Cancel();
        var newCts = speechCommandNotificationCts = new CancellationTokenSource();

        var commandCount = ExecutedSpeechCommands.Count;
        // With nothing to show, the new token source is still installed, but no timer starts.
        if (commandCount == 0 && LockNotification == null)
            return;

        commandCount = Math.Max(commandCount, 1);
        var token = newCts.Token;
        // Worked delays: 0 or 1 commands give 2.5 s, 3 commands give 2.5 + 2 = 4.5 s, and 4 or
        // more are capped at 2.5 + 3 = 5.5 s.
        var delay = TimeSpan.FromSeconds(2.5 + Math.Min(commandCount - 1, 3));

        try
        {
            await Task.Delay(delay, token);

            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // The token is checked again on the UI thread because a cancel can arrive after
                // the delay ends but before this callback runs.
                if (token.IsCancellationRequested == false)
                    SpeechCommandNotificationExpired?.Invoke(this, EventArgs.Empty);
            });
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Raised on the UI thread when the latest notification's delay ends without cancellation. This
    /// class does not clear the notification itself.
    /// </summary>
    public event EventHandler? SpeechCommandNotificationExpired;

    private async Task UpdatePartialRecognition()
    {
        while (true)
        {
            // The shared target is read once per pass, so the comparison and the split use the
            // same string.
            var sourceText = textToAnimate;

            if (sourceText != PartialRecognition)
            {
                if (string.IsNullOrWhiteSpace(sourceText))
                {
                    PartialRecognition = "";
                }
                else
                {
                    // Each pass changes at most one word. For example, with "hello big" shown and
                    // target "hello bug world", the first pass replaces word two with "hello bug"
                    // and the next appends " world". From an empty display, Split yields one empty
                    // word, so the first word is written by replacement.
                    var words = sourceText.Split(' ');
                    var partialWords = PartialRecognition.Split(' ');

                    for (int i = 0; i < words.Length; i++)
                    {
                        if (i >= partialWords.Length)
                        {
                            PartialRecognition += " " + words[i];
                            break;
                        }

                        if (partialWords[i] != words[i])
                        {
                            partialWords[i] = words[i];

                            PartialRecognition = String.Join(" ", partialWords);
                            break;
                        }
                    }
                }
            }

            await Task.Delay(100);
        }
    }

    private void TextFieldLock_LockChanged(object? sender, EventArgs e)
    {
        var dispatcher = Application.Current?.Dispatcher;

        if (dispatcher == null || dispatcher.CheckAccess())
        {
            OnPropertyChanged(nameof(IsRecognitionsLockedToWindow));
        }
        else
        {
            // Unlike Show, this posts the update with BeginInvoke, so the lock service's thread
            // does not wait for the UI.
            dispatcher.BeginInvoke(() => OnPropertyChanged(nameof(IsRecognitionsLockedToWindow)));
        }
    }

    public override void Dispose()
    {
        // Detaches the lock handler before the base disposal runs.
        textFieldLock.LockChanged -= TextFieldLock_LockChanged;
        base.Dispose();
    }

    public Mibevex.AudioIn.UI.VolumeMeterVM VolumeMeterVM { get; private set; }

    public StartRecognizerCommand StartRecognizerCommand { get; }
    public StopRecognizerCommand StopRecognizerCommand { get; }
    public OpenSettingsCommand OpenSettingsCommand { get; }
    public CheckServerConnectionCommand CheckServerConnectionCommand { get; }
    public RelayCommand ToggleRecognizerCommand { get; }
    public HelpCommand HelpCommand { get; }
    public LoginCommand LoginCommand { get; }
}
