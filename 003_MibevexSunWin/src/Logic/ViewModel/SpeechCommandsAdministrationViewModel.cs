/*
 * Lets the user view and edit speech commands, grouped into collections, inside a settings window.
 * The collections are rebuilt from ActiveSpeechCommands whenever it raises SpeechCommandsChanged.
 * Each collection is either read-only or writable, and each command view model reports its edits
 * back here through SpeechCommand_PropertyChanged. Create, delete and import work on
 * SelectedSpeechCommandCollection and set its HaveAddedOrRemovedCommands flag;
 * UpdateContainsChanges then turns those flags into ContainsChanges, which enables saving.
 * SaveChanges sends every writable collection to SpeechCommandsService, rebuilds its view models
 * from fresh SpeechCommand objects, and asks the service to reload in the background.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandsAdministrationViewModel : ViewModelBase
{
    /// <summary>
    /// Starts empty and is filled by AddSpeechCommands; the SpeechCommandsChanged handler clears
    /// and refills it completely, so view models held elsewhere go stale after each refresh.
    /// </summary>
    public ObservableCollection<SpeechCommandCollectionViewModel> SpeechCommandCollections { get => _SpeechCommandCollections; set => SetField(ref _SpeechCommandCollections, value); }

    private ObservableCollection<SpeechCommandCollectionViewModel> _SpeechCommandCollections = [];

    /// <summary>
    /// After storing the value, this re-raises CanExecuteChanged on SaveChangesCommand, whose
    /// predicate reads this flag, so a bound Save button re-evaluates while a save is running.
    /// </summary>
    public bool IsSavingChanges { get => _IsSavingChanges; set { SetField(ref _IsSavingChanges, value); SaveChangesCommand.InvokeCanExecuteChanged(); } }

    public SpeechCommandCollectionViewModel SelectedSpeechCommandCollection
    {
        get => _SelectedSpeechCommandCollection;
        set
        {
            // The collection is stored first and only then are the command properties announced,
            // so bindings that reread them see CanExecute predicates evaluated against the new
            // selection.
            SetField(ref _SelectedSpeechCommandCollection, value);
            // Update these just in case
            OnPropertyChanged(nameof(CreateNewSpeechCommandCommand));
            OnPropertyChanged(nameof(ExportSpeechCommandsCommand));
            OnPropertyChanged(nameof(ImportSpeechCommandsCommand));
            OnPropertyChanged(nameof(DeleteSpeechCommandsCommand));
        }
    }

    /// <summary>
    /// These are all created in the constructor, and their CanExecute predicates read
    /// SelectedSpeechCommandCollection, ContainsChanges and IsSavingChanges each time they are
    /// queried.
    /// </summary>
    public RelayCommand CreateNewSpeechCommandCommand { get; }
    public RelayCommand ExportSpeechCommandsCommand { get; }
    public RelayCommand ImportSpeechCommandsCommand { get; }
    public RelayCommand DeleteSpeechCommandsCommand { get; }
    public RelayCommand SaveChangesCommand { get; }
    public RelayCommand ShowSpeechCommandHelpCommand { get; }

    /// <summary>
    /// Like IsSavingChanges, this re-queries SaveChangesCommand, which is enabled only when this is
    /// true and no save is in progress.
    /// </summary>
    public bool ContainsChanges { get => _ContainsChanges; set { SetField(ref _ContainsChanges, value); SaveChangesCommand.InvokeCanExecuteChanged(); } }

    bool _ContainsChanges;

    /// <summary>
    /// Used for saving user collections and for reloading commands after a save completes.
    /// </summary>
    readonly SpeechCommandsService speechCommandsService;
    readonly ITextTransferService textTransferService;
    readonly ActiveSpeechCommands activeSpeechCommands;
    readonly UserInformation userInformation;
    /// <summary>
    /// Creates a separate logger for each dialog view model and each command view model built here.
    /// </summary>
    readonly ILoggerFactory loggerFactory;
    readonly ILogger<SpeechCommandsAdministrationViewModel> logger;

    bool _IsSavingChanges;

    SpeechCommandCollectionViewModel _SelectedSpeechCommandCollection;

    /// <summary>
    /// The CanExecute lambdas are built before the services are assigned, which works because they
    /// read state only when the commands are queried.
    /// </summary>
    public SpeechCommandsAdministrationViewModel(SpeechCommandsService speechCommandsService, ITextTransferService textTransferService, ActiveSpeechCommands activeSpeechCommands, ILoggerFactory loggerFactory, ILogger<SpeechCommandsAdministrationViewModel> logger, UserInformation userInformation)
    {
        // Create, Import and Delete need a selected, writable collection; Export only needs a
        // selected collection, so read-only commands can still be exported.
        CreateNewSpeechCommandCommand = new RelayCommand(_ => CreateNewSpeechCommand(),
            _ => SelectedSpeechCommandCollection != null && !SelectedSpeechCommandCollection.IsReadOnly);

        ExportSpeechCommandsCommand = new RelayCommand(_ => ExportSelectedSpeechCommands(),
            _ => SelectedSpeechCommandCollection != null);

        ImportSpeechCommandsCommand = new RelayCommand(_ => ImportSpeechCommands(),
            _ => SelectedSpeechCommandCollection != null && !SelectedSpeechCommandCollection.IsReadOnly);

        DeleteSpeechCommandsCommand = new RelayCommand(_ => DeleteSpeechCommands(),
            _ => SelectedSpeechCommandCollection != null && !SelectedSpeechCommandCollection.IsReadOnly);

        // Help has no CanExecute predicate, so it is always available.
        SaveChangesCommand = new RelayCommand(_ => SaveChanges(),
            _ => ContainsChanges && !IsSavingChanges);

        ShowSpeechCommandHelpCommand = new RelayCommand(_ => ShowHelp());

        this.speechCommandsService = speechCommandsService;
        this.textTransferService = textTransferService;
        this.activeSpeechCommands = activeSpeechCommands;
        this.loggerFactory = loggerFactory;
        this.logger = logger;
        this.userInformation = userInformation;

        // The collections stay empty until this event fires or AddSpeechCommands is called
        // directly.
        activeSpeechCommands.SpeechCommandsChanged += ActiveSpeechCommands_SpeechCommandsChanged;
        // The handler runs for every property change that the localization dictionary reports, not
        // only for culture changes.
        LocalizeDictionary.Instance.PropertyChanged += LanguageChanged;
    }

    // Eventhandler for languagechange
    private void LanguageChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Each collection keeps the delegate that built its title, so calling it again gives the
        // title in the current language without rebuilding the view models.
        foreach (SpeechCommandCollectionViewModel item in SpeechCommandCollections)
        {
            item.Name = item.CreateName();
        }
    }

    private void ShowHelp()
    {
        // Clearing the selected command in the current collection is all this does; when no
        // collection is selected it does nothing.
        if (SelectedSpeechCommandCollection != null)
        {
            SelectedSpeechCommandCollection.SelectedSpeechCommand = null;
        }
    }


    private void ActiveSpeechCommands_SpeechCommandsChanged(object? sender, EventArgs e)
    {
        // The rebuild is queued on the WPF dispatcher so the bound collections are only modified
        // on the UI thread; the returned operation is discarded, so the handler returns before the
        // rebuild runs.
        _ = Application.Current.Dispatcher.InvokeAsync(() =>
        {
            // The collapsed folders, the collection id and the selected command name are captured
            // before Clear, because clearing discards the old view models that hold this state.
            var lastCollapsedFolders = SelectedSpeechCommandCollection?.GetCollapsedFolders();
            var lastSelectedpostProcessId = SelectedSpeechCommandCollection?.PostProcessId;
            var lastSelectedSpeechCommandName = SelectedSpeechCommandCollection?.SelectedSpeechCommand?.Name;

            // Collections are re-added in a fixed order: user global, user recognizer-type, group,
            // recognizer-type, then built-in; the selection falls back to the first entry of that
            // order.
            SpeechCommandCollections.Clear();

            // Add user speech commands
            foreach (var userSpeechCommands in activeSpeechCommands.UserGlobalSpeechCommands)
            {
                // Each collection is read-only when its information lacks write access, and the
                // title lambda is kept for later language changes.
                AddSpeechCommands(
                    userSpeechCommands.Information.PostProcessId,
                    userSpeechCommands.SpeechCommands,
                    () => Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Personal.Title"),
                    !userSpeechCommands.Information.HasWriteAccess);
            }
            // Add user recognizer type speech commands
            foreach (var userRecognizerTypeSpecificSpeechCommands in activeSpeechCommands.UserRecognizerTypeSpecificSpeechCommands)
            {
                AddSpeechCommands(
                    userRecognizerTypeSpecificSpeechCommands.Information.PostProcessId,
                    userRecognizerTypeSpecificSpeechCommands.SpeechCommands,
                    () => Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.PersonalLanguageModel.Title") + userRecognizerTypeSpecificSpeechCommands.Information.RecognizerTypeName,
                    !userRecognizerTypeSpecificSpeechCommands.Information.HasWriteAccess);
            }
            // Add group speech commands
            foreach (var groupSpeechCommands in activeSpeechCommands.GroupSpeechCommands)
            {
                // Each foreach iteration has its own groupSpeechCommands variable, so every
                // collection's title delegate refers to its own group. The title is the group
                // title plus the group name, followed by the language-model title and the
                // recognizer type name when a recognizer type is set.
                string createName()
                {
                    string name = "";
                    if (string.IsNullOrEmpty(groupSpeechCommands.Information.RecognizerTypeName))
                    {
                        name = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Group.Title") + groupSpeechCommands.Information.GroupName;

                    }
                    else
                    {
                        name = Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.Group.Title") + groupSpeechCommands.Information.GroupName + Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.ForLanguageModel.Title") + groupSpeechCommands.Information.RecognizerTypeName;

                    }
                    return name;
                }
                AddSpeechCommands(
                    groupSpeechCommands.Information.PostProcessId,
                    groupSpeechCommands.SpeechCommands,
                    createName,
                    !groupSpeechCommands.Information.HasWriteAccess);
            }
            // Add recognzier type speech commands
            foreach (var recognizerTypeSpeechCommands in activeSpeechCommands.RecognizerTypeSpeechCommands)
            {
                AddSpeechCommands(
                    recognizerTypeSpeechCommands.Information.PostProcessId,
                    recognizerTypeSpeechCommands.SpeechCommands,
                    () => Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.LanguageModel.Title") + recognizerTypeSpeechCommands.Information.RecognizerTypeName,
                    !recognizerTypeSpeechCommands.Information.HasWriteAccess);
            }

            // Add built in dictation commands
            AddSpeechCommands(Guid.Empty, activeSpeechCommands.BuiltInDictationCommands,
                () => Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.BuiltIn.Title"),
                true);

            // The built-in dictation commands are added last with Guid.Empty and are always
            // read-only. Because this check rejects Guid.Empty, a selection on the built-in
            // collection is not restored and the first collection is selected instead.
            if (lastSelectedpostProcessId != null && lastSelectedpostProcessId != Guid.Empty)
            {
                // Collections are matched by PostProcessId. For example, if id X was selected with
                // command "Open" and a collection with X still exists, its folders are collapsed
                // again, it is reselected and "Open" is looked up by name.
                var lastSelectedSpeechCommandCollection = SpeechCommandCollections.FirstOrDefault(x => x.PostProcessId == lastSelectedpostProcessId);
                if (lastSelectedSpeechCommandCollection != null)
                {
                    // Folders are collapsed again before the collection is selected, so the view
                    // shows the earlier tree state when the selection changes.
                    lastSelectedSpeechCommandCollection.CollapseFolders(lastCollapsedFolders ?? []);
                    SelectedSpeechCommandCollection = lastSelectedSpeechCommandCollection;
                    if (lastSelectedSpeechCommandName != null)
                    {
                        lastSelectedSpeechCommandCollection.SelectedSpeechCommand = lastSelectedSpeechCommandCollection.FindSpeechCommand(lastSelectedSpeechCommandName);
                    }
                }
                else
                {
                    // The previous collection no longer exists, so the first collection is chosen;
                    // this becomes null when no collections were added.
                    SelectedSpeechCommandCollection = SpeechCommandCollections.FirstOrDefault();
                }
            }
            else
            {
                // Without a usable earlier id, the first collection is selected.
                SelectedSpeechCommandCollection = SpeechCommandCollections.FirstOrDefault();
            }
        });
    }

    /// <summary>
    /// Appends a collection to the end of SpeechCommandCollections, after any collections already
    /// in it.
    /// </summary>
    public void AddSpeechCommands(Guid postProcessId, IEnumerable<SpeechCommand> speechCommands, Func<string> createName, bool isReadOnly)
    {
        SpeechCommandCollections.Add(CreateSelectableSpeechCommandCollection(postProcessId, speechCommands, createName, isReadOnly));
    }

    private SpeechCommandCollectionViewModel CreateSelectableSpeechCommandCollection(Guid postProcessId, IEnumerable<SpeechCommand> speechCommands, Func<string> createName, bool isReadOnly)
    {
        // Name is computed once here, while CreateName is kept for language changes.
        // OriginalSpeechCommands is the source that DiscardChanges rebuilds from.
        var speechCommandCollection = new SpeechCommandCollectionViewModel
        {
            PostProcessId = postProcessId,
            IsReadOnly = isReadOnly,
            Name = createName(),
            CreateName = createName,
            OriginalSpeechCommands = speechCommands,
        };
        // Each command is wrapped by CreateViewModel, which also subscribes this view model to the
        // command's PropertyChanged so edits reach UpdateContainsChanges.
        foreach (var speechCommand in speechCommands)
        {
            speechCommandCollection.InsertSpeechCommand(CreateViewModel(speechCommand, isReadOnly));
        }
        return speechCommandCollection;
    }

    private void Items_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateContainsChanges();
    }

    private void SpeechCommand_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only SpeechCommandViewModel senders are handled; any other sender is ignored.
        if (sender is not SpeechCommandViewModel speechCommand)
        {
            return;
        }

        // Edits are applied to the selected collection, on the assumption that the edited command
        // belongs to it.
        if (SelectedSpeechCommandCollection == null)
        {
            return;
        }

        if (e.PropertyName == nameof(SpeechCommandViewModel.Name))
        {
            // Somehow changing the name of the command must trigger a resorting of the list
            SelectedSpeechCommandCollection.RemoveSpeechCommand(speechCommand);
            // Removing and inserting again puts the renamed command back in its sorted place in
            // the collection.
            SelectedSpeechCommandCollection.InsertSpeechCommand(speechCommand);
            // Clearing the selection and then setting it again gives two distinct assignments, so
            // the renamed command is reselected even though it is the same object.
            SelectedSpeechCommandCollection.SelectedSpeechCommand = null;
            SelectedSpeechCommandCollection.SelectedSpeechCommand = speechCommand;
        }

        // Any property change, not only a rename, re-evaluates whether there are unsaved changes.
        UpdateContainsChanges();
    }

    private void DeleteSpeechCommands()
    {
        if (SelectedSpeechCommandCollection == null) return;

        logger.LogInformation("User action: Delete SpeechCommand");

        // The selected commands are captured now, so the count shown in the dialog and the list
        // removed later come from the moment of the click.
        var selectedSpeechCommands = SelectedSpeechCommandCollection?.GetSelectedSpeechCommands() ?? [];

        var viewModel = new SpeechCommandDeleteViewModel
        {
            NumberOfSelectedSpeechCommands = selectedSpeechCommands.Count
        };
        var view = new SpeechCommandDeleteView
        {
            DataContext = viewModel
        };
        // The dialog is awaited on the dispatcher so the confirmation result can be handled on the
        // UI thread after the user answers.
        _ = Application.Current.Dispatcher.InvokeAsync(async () =>
        {
            if (SelectedSpeechCommandCollection == null)
            {
                logger.LogInformation("Delete SpeechCommand - The SelectedSpeechCommandCollection is set to null. How did this happen?");
                return;
            }

            logger.LogInformation($"Asks the user if they want to delete {selectedSpeechCommands.Count} Speech Commands");

            // MaterialDesign's DialogHost shows the view in the host with this identifier and
            // completes with the value the dialog closes with.
            var result = await DialogHost.Show(view, "SettingsWindowDialogHost"); // Wait run on UI thread since we need to wait for dialog results
            // Only a boolean true continues; false, null or any other result type cancels the
            // delete.
            if (result is not bool r || r == false)
            {
                logger.LogInformation("Delete SpeechCommand - user regretted the choise - will not delete anything");
                return;
            }
            // The selection is checked again because it can change while the dialog is open.
            if (SelectedSpeechCommandCollection == null)
            {
                logger.LogInformation("Delete SpeechCommand - The SelectedSpeechCommandCollection is set to null. How did this happen?");

                return;
            }
            logger.LogInformation($"User confirmed they want to delete speech commands - Will delete {selectedSpeechCommands.Count} Speech Commands");

            foreach (var se in selectedSpeechCommands)
            {
                logger.LogInformation("Deletes speechcommand: '" + se.Name + "'");

                // Setting this flag marks the collection as changed even if its own
                // ContainsChanges check does not detect a removal.
                SelectedSpeechCommandCollection.HaveAddedOrRemovedCommands = true;
                SelectedSpeechCommandCollection.RemoveSpeechCommand(se);
            }
            // Called once after all removals instead of once per removal.
            UpdateContainsChanges();
        });
    }

    private void ExportSelectedSpeechCommands()
    {
        logger.LogInformation("User action: Export Selected SpeechCommands");

        // With no selected collection or nothing selected, an empty list is exported.
        var selectedSpeechCommands = SelectedSpeechCommandCollection?.GetSelectedSpeechCommands() ?? [];

        // The view models are converted into SpeechCommand objects, so the export contains the
        // current edited state rather than the originals.
        var speechCommands = GetSpeechCommandsFromViewModels(selectedSpeechCommands);

        logger.LogInformation($"Starts preparing {speechCommands.Count} Speech Commands for export");

        var viewModel = new SpeechCommandExportViewModel(loggerFactory.CreateLogger<SpeechCommandExportViewModel>());
        viewModel.PrepareItemsForExport(speechCommands);

        var view = new SpeechCommandExportView
        {
            DataContext = viewModel
        };
        logger.LogInformation("Shows export dialog");

        // The export dialog's result is not awaited or checked; all further work happens in the
        // export view model.
        _ = Application.Current.Dispatcher.InvokeAsync(() => DialogHost.Show(view, "SettingsWindowDialogHost"));
    }

    private void ImportSpeechCommands()
    {
        if (SelectedSpeechCommandCollection == null) return;

        logger.LogInformation("User action: Import SpeechCommands");

        // The import dialog gets ActiveSpeechCommands, and the commands to add are read from its
        // SpeechCommands property after the user confirms.
        var viewModel = new SpeechCommandImportViewModel(loggerFactory.CreateLogger<SpeechCommandImportViewModel>(), activeSpeechCommands);

        var view = new SpeechCommandImportView
        {
            DataContext = viewModel
        };
        _ = Application.Current.Dispatcher.InvokeAsync(async () =>
        {
            if (SelectedSpeechCommandCollection == null)
            {
                logger.LogInformation("Import SpeechCommand - The SelectedSpeechCommandCollection is set to null. How did this happen?");

                return;
            }

            logger.LogInformation("Import SpeechCommand - Shows the import dialog to the user");
            // As with delete, only a boolean true result proceeds with the import.
            var result = await DialogHost.Show(view, "SettingsWindowDialogHost"); // Wait run on ui thread since we need to wait for dialog results
            if (result is not bool r || r == false)
            {
                logger.LogInformation("Import SpeechCommands - user regretted the import - will not import anything");

                return;
            }
            // A confirmed dialog with no command list imports nothing.
            if (viewModel.SpeechCommands == null)
            {
                logger.LogInformation("Import SpeechCommand - The viewModel.SpeechCommands is set to null. How did this happen?");
                return;
            }
            if (SelectedSpeechCommandCollection == null)
            {
                logger.LogInformation("Import SpeechCommand - The SelectedSpeechCommandCollection is set to null. How did this happen?");

                return;
            }

            logger.LogInformation($"Import SpeechCommand - Starts importing {viewModel.SpeechCommands.Count()} Speech commands");

            foreach (var speechCommand in viewModel.SpeechCommands)
            {
                logger.LogInformation($"Import SpeechCommand - Imports speech command '{speechCommand.Name}'");

                SelectedSpeechCommandCollection.HaveAddedOrRemovedCommands = true;
                // The new view models take the collection's IsReadOnly value, which is false here
                // because the command's CanExecute requires a writable collection.
                SelectedSpeechCommandCollection.InsertSpeechCommand(CreateViewModel(speechCommand, SelectedSpeechCommandCollection.IsReadOnly));
            }
            // Setting the flag again after the loop means a confirmed import with zero commands
            // still marks the collection as changed.
            SelectedSpeechCommandCollection.HaveAddedOrRemovedCommands = true;

            UpdateContainsChanges();
        });
    }

    private void UpdateContainsChanges()
    {
        // Read-only collections are skipped, so an empty list, or one holding only read-only
        // collections, leaves this false.
        var foundTrueChange = false;
        foreach (var speechCommandCollection in SpeechCommandCollections)
        {
            // Read-only collections are never saved, so their state cannot enable Save.
            if (speechCommandCollection.IsReadOnly) continue;

            if (speechCommandCollection.HaveAddedOrRemovedCommands || speechCommandCollection.ContainsChanges())
            {
                foundTrueChange = true;
                break;
            }
        }
        // Assigning through the property also re-queries SaveChangesCommand.
        ContainsChanges = foundTrueChange;
    }

    private SpeechCommandViewModel CreateViewModel(SpeechCommand speechCommand, bool isReadOnly)
    {
        // The last argument is a factory, so a Microphone is built only when the command view
        // model asks for one. It uses the default settings and the selected device's
        // InputDeviceNumber, or device 0 when no microphone is selected.
        var returnViewModel = new SpeechCommandViewModel(speechCommand, isReadOnly, textTransferService, activeSpeechCommands, loggerFactory.CreateLogger<SpeechCommandViewModel>(), () => new Microphone(Constants.DefaultMicrophoneSettings, userInformation.SelectedMicrophone?.InputDeviceNumber ?? 0));
        // This subscription links every command built here, including imported and rebuilt ones,
        // to SpeechCommand_PropertyChanged.
        returnViewModel.PropertyChanged += SpeechCommand_PropertyChanged;
        return returnViewModel;
    }

    public void CreateNewSpeechCommand()
    {
        if (SelectedSpeechCommandCollection == null) return;

        logger.LogInformation("User action: Create new SpeechCommand");

        // The new command starts with one empty trigger so there is a trigger entry to fill in.
        var speechCommand = new SpeechCommand();
        speechCommand.Triggers.Add("");

        SpeechCommandViewModel speechCommandViewModel = CreateViewModel(speechCommand, SelectedSpeechCommandCollection.IsReadOnly);

        // The flag marks the collection for saving, but ContainsChanges is not recalculated until
        // a later edit calls UpdateContainsChanges.
        SelectedSpeechCommandCollection.HaveAddedOrRemovedCommands = true;
        SelectedSpeechCommandCollection.InsertSpeechCommand(speechCommandViewModel);
        // The new command is selected so the editor shows it straight away.
        SelectedSpeechCommandCollection.SelectedSpeechCommand = speechCommandViewModel;
    }

    public void DeactivateTriggerAudio(bool saveRecording = true)
    {

        // Goes through every collection, including read-only ones, and passes saveRecording on to
        // each command.
        foreach (var speechCommandCollection in SpeechCommandCollections)
        {
            foreach (var speechCommand in speechCommandCollection.GetAllSpeechCommands())
            {
                speechCommand.DeactivateTriggerAudio(saveRecording);
            }
        }
    }

    public void DiscardChanges()
    {
        logger.LogInformation("Discards all changes made to the speech commands");

        // Audio capture is stopped first and recordings are not kept, because the view models
        // holding them are about to be replaced.
        DeactivateTriggerAudio(false);

        foreach (var speechCommandCollection in SpeechCommandCollections)
        {
            // Only writable collections are rebuilt, from OriginalSpeechCommands, so every edit,
            // addition, deletion and import since they were loaded is dropped.
            if (speechCommandCollection.IsReadOnly) continue;
            speechCommandCollection.Clear();
            foreach (var speechCommand in speechCommandCollection.OriginalSpeechCommands)
            {
                speechCommandCollection.InsertSpeechCommand(CreateViewModel(speechCommand, speechCommandCollection.IsReadOnly));
            }
            // The added-or-removed flag is reset because the collection once again matches its
            // originals.
            speechCommandCollection.HaveAddedOrRemovedCommands = false;
        }
        // Set directly rather than through UpdateContainsChanges, since every writable collection
        // was just rebuilt.
        ContainsChanges = false;
    }

    public void SaveChanges()
    {
        logger.LogInformation("User action: Save changes");

        // Returns early when a save is still running, so a second call cannot start a parallel
        // save.
        if (IsSavingChanges)
        {
            return;
        }

        // This stays true until the background continuation finishes, which keeps Save disabled
        // during the save.
        IsSavingChanges = true;

        // One task is collected per writable collection, and all of them are awaited together.
        List<Task> saveTasks = [];
            foreach (var speechCommandCollection in SpeechCommandCollections)
            {
                if (!speechCommandCollection.IsReadOnly)
                {
                    // SaveSpeechCommandCollection converts the commands before it returns its
                    // task, so the Clear and rebuild below do not change what is saved.
                    saveTasks.Add(SaveSpeechCommandCollection(speechCommandCollection));
                    // Create temporary variables to store name of the selected speech command and its collection
                    string? lastSelectedSpeechCommandName = null;
                    if (speechCommandCollection == SelectedSpeechCommandCollection
                        && SelectedSpeechCommandCollection.SelectedSpeechCommand != null)
                    {
                        lastSelectedSpeechCommandName = SelectedSpeechCommandCollection.SelectedSpeechCommand.Name;
                    }

                    // Create temporary variable to store collapsed states
                    var collapsedFolders = speechCommandCollection.GetCollapsedFolders();

                    // All commands in the collection are converted into SpeechCommand objects,
                    // which become the new view models' source.
                    var speechCommandViewModels = speechCommandCollection.GetAllSpeechCommands();
                    // Building view models from fresh SpeechCommand objects means later edits do
                    // not change the objects that were just sent for saving.
                    var speechCommands = GetSpeechCommandsFromViewModels(speechCommandViewModels);

                    // recreate the viewmodel objects and let the ui update
                    speechCommandCollection.Clear();
                    // Each rebuilt view model is subscribed again through CreateViewModel.
                    foreach (var speechCommand in speechCommands)
                    {
                        speechCommandCollection.InsertSpeechCommand(CreateViewModel(speechCommand, speechCommandCollection.IsReadOnly));
                    }

                    speechCommandCollection.HaveAddedOrRemovedCommands = false;

                    // The selected command is found again by name, because the earlier view model
                    // object was discarded by Clear.
                    if (lastSelectedSpeechCommandName != null
                        && SelectedSpeechCommandCollection == speechCommandCollection)
                    {
                        SelectedSpeechCommandCollection.SelectedSpeechCommand = speechCommandCollection.FindSpeechCommand(lastSelectedSpeechCommandName);
                    }
                    // Collapsed folders are restored last, after the rebuilt commands are in
                    // place.
                    speechCommandCollection.CollapseFolders(collapsedFolders);
                }
            }
            // ContainsChanges is cleared only after every save and the reload succeed, so a failed
            // save leaves the changes flagged.
            TaskUtil.RunInBackground(async () =>
            {
                try
                {
                    // wait for the save operation to finish
                    await Task.WhenAll(saveTasks);
                    // reload the new speech commands
                    await speechCommandsService.ReloadSpeechCommands();
                    // We are have aplied all changes
                    ContainsChanges = false;
                }
                catch (Exception e)
                {
                    // Any failure from a save task or from the reload ends up here.
                    logger.LogError(e, "Failed to save SpeechCommands");

                    // The error box shows the localized message followed by the exception text,
                    // and falls back to an empty title when the title lookup returns null.
                    MessageBox.Show(Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.FailedToSave.Message") + Environment.NewLine + Environment.NewLine + e.Message, Localize.Value<string>("SpeechCommandsAdministrationView.CommandGroup.FailedToSave.Title") ?? "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // IsSavingChanges is reset whether the save succeeded or failed, so Save can
                    // be used again.
                    IsSavingChanges = false;
                }
            });
    }

    private Task SaveSpeechCommandCollection(SpeechCommandCollectionViewModel speechCommandCollection)
    {
        // These two lines run on the calling thread before Task.Run, so the command list is fixed
        // before the save starts.
        var speechCommandViewModels = speechCommandCollection.GetAllSpeechCommands();
        var speechCommands = GetSpeechCommandsFromViewModels(speechCommandViewModels);
#pragma warning disable UNMW001 // We want to run this task in this thread and not starting upp a bunch of threads
        // The service call runs on the thread pool, and SaveChanges awaits the task without
        // blocking the UI thread.
        return Task.Run(async () =>
        {
            var postProcessId = await speechCommandsService.SaveUserSpeechCommands(speechCommandCollection.PostProcessId, speechCommands, CancellationToken.None);
            // The collection takes the id returned by the service, so later saves and selection
            // restores use that id.
            speechCommandCollection.PostProcessId = postProcessId;
        });
#pragma warning restore UNMW001 // We want to run this task in this thread and not starting upp a bunch of threads
    }
    private List<SpeechCommand> GetSpeechCommandsFromViewModels(IEnumerable<SpeechCommandViewModel> speechCommandViewModels)
    {
        // Returns one SpeechCommand per view model in the same order, or an empty list when there
        // are no view models.
        var returnList = new List<SpeechCommand>();
        foreach (var speechCommandViewModel in speechCommandViewModels)
        {
            var speechCommand = speechCommandViewModel.CreateSpeechCommand();
            returnList.Add(speechCommand);
        }
        return returnList;
    }
}
