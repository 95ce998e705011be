/*
 * Loads speech commands from JSON, typed in or read from a file the user picks, and exposes the
 * result, its count and any error text for binding. Setting Json parses it at once, using a
 * converter built from the active application execute commands, and then raises notifications for
 * the count and the ready flag. File loading reads the text in a task passed to
 * TaskUtil.RunInBackground and assigns it to Json, with a cancellation token so a newer file
 * choice cancels an older read still in progress.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandImportViewModel:ViewModelBase
{
    private readonly ILogger<SpeechCommandImportViewModel> logger;
    private readonly ActiveSpeechCommands activeSpeechCommands;

    /// <summary>
    /// Zero whenever the last parse failed or found nothing, because SpeechCommands is then null.
    /// </summary>
    public int NumberOfSpeechCommandsImported
    {
        get
        {
            if (SpeechCommands == null) return 0;
            return SpeechCommands.Count();
        }
    }
    public bool AreSpeechCommandsReadyToImport => NumberOfSpeechCommandsImported > 0;

    public string Json
    {
        get => _Json;
        set
        {
            SetField(ref _Json, value);
            // Parsing runs before the notifications so bound views read the count and ready flag
            // of the new text.
            LoadSpeechCommandsFromJson();
            OnPropertyChanged(nameof(NumberOfSpeechCommandsImported));
            OnPropertyChanged(nameof(AreSpeechCommandsReadyToImport));
        }
    }

    private string _LoadSpeechCommandsError;
    public string LoadSpeechCommandsError
    {
        get => _LoadSpeechCommandsError;
        set
        {
            SetField(ref _LoadSpeechCommandsError, value);
            OnPropertyChanged(nameof(ContainsSpeechCommandsError));
        }
    }
    /// <summary>
    /// True only while LoadSpeechCommandsError holds a value; the field starts null, so no error
    /// shows before the first parse.
    /// </summary>
    public bool ContainsSpeechCommandsError => LoadSpeechCommandsError is not null;

    public bool IsLoadingFile
    {
        get => _IsLoadingFile;
        set => SetField(ref _IsLoadingFile, value);
    }

    public RelayCommand ImportTextFromFileCommand { get; }






    private string _Json= "";
    private bool _IsLoadingFile;
    private CancellationTokenSource textLoadCancellationTokenSource = new();
    private IEnumerable<SpeechCommand> speechCommands;

    public IEnumerable<SpeechCommand> SpeechCommands
    {
        get => speechCommands;
        private set => speechCommands = value;
    }





    public SpeechCommandImportViewModel(ILogger<SpeechCommandImportViewModel> logger, ActiveSpeechCommands activeSpeechCommands)
    {
        this.logger = logger;
        this.activeSpeechCommands = activeSpeechCommands;
        ImportTextFromFileCommand = new RelayCommand(LoadSpeechCommandsFile);
    }

    /// <summary>
    /// Any outcome other than at least one command leaves SpeechCommands null and sets an error
    /// message, so AreSpeechCommandsReadyToImport turns false; exceptions from malformed JSON are
    /// caught and their message is appended to the error text.
    /// </summary>
    private void LoadSpeechCommandsFromJson()
    {
        try
        {
            logger.LogInformation("Starts deserializing json: '{json}'", Json);
            var fileContainer = JsonConvert.DeserializeObject<SpeechCommandFileContainer>(Json, new SpeechCommandActionJsonConverter(activeSpeechCommands.ApplicationExecuteCommands));
            if(fileContainer == null || fileContainer.SpeechCommands == null || fileContainer.SpeechCommands.Count() == 0)
            {
                logger.LogError("Did not find any SpeechCommands in the provided json");
                LoadSpeechCommandsError = "No speech commands found";
                SpeechCommands = null;
                return;
            }

            SpeechCommands = fileContainer.SpeechCommands;
            LoadSpeechCommandsError = null;
        }
        catch(Exception ex)
        {
            logger.LogError(ex, "Failed to load the speech commands");
            LoadSpeechCommandsError = "Failed to load speech commands. Please validate the speech commands are correctly formatted" + Environment.NewLine + ex.Message;
            SpeechCommands = null;
            return;
        }
    }

    private void LoadSpeechCommandsFile(object? o)
    {
        var openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = "Mibevex Commands (.mibevex) |*.mibevex|All files (*.*)|*";
        bool? success = openFileDialog.ShowDialog();
        if (success != true)
        {
            logger.LogInformation("User closed dialog without choosing a file");  
            return;
        }

        var importSpeechCommandsFile = openFileDialog.FileName;

        logger.LogInformation("User choose file: '{importSpeechCommandsFile}', starts loading it...", importSpeechCommandsFile);
        // Cancelling the previous source stops an earlier read still in progress; the new token is
        // captured before the task starts.
        textLoadCancellationTokenSource.Cancel();
        textLoadCancellationTokenSource = new CancellationTokenSource();
        CancellationToken token = textLoadCancellationTokenSource.Token;
        IsLoadingFile = true;
        TaskUtil.RunInBackground(async() =>
        {
            try
            {
                // A TaskCanceledException from a superseded read is ignored and leaves
                // IsLoadingFile as the newer load set it.
                var file = await File.ReadAllTextAsync(importSpeechCommandsFile, token);
                logger.LogInformation("Loaded text from file: '{importSpeechCommandsFile}'. Starts parsing it as json...", importSpeechCommandsFile);
                // Assigning Json parses the text, so the count logged below reflects this file;
                // IsLoadingFile is cleared only afterwards.
                Json = file;
                IsLoadingFile = false;
                logger.LogInformation("Loading file completed: '{importSpeechCommandsFile}'. It contained {NumberOfSpeechCommandsImported} speech commands", importSpeechCommandsFile, NumberOfSpeechCommandsImported);
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Read failures are logged and shown in a message box, and the loading flag is
                // cleared while Json keeps its previous text.
                logger.LogError(ex, "Failed to read speech commands file: {file}", importSpeechCommandsFile);
                MessageBox.Show($"Failed to read speech commands file: {importSpeechCommandsFile}. \n\n{ex.Message}",
                    "Failed to load speech commands file",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                IsLoadingFile = false;
            }
        });
    }
}
