/*
 * Turns a set of speech commands into compact JSON and lets the user save that text to a file.
 * PrepareItemsForExport must run first: it stores the JSON and the count and, last, the container,
 * whose setter re-evaluates ExportToFileCommand, so the command stays disabled until a non-empty
 * set has been prepared.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Command;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandExportViewModel:ViewModelBase
{
    private readonly ILogger<SpeechCommandExportViewModel> logger;

    private int _NumberOfSpeechCommandsExported;
    public int NumberOfSpeechCommandsExported
    {
        get => _NumberOfSpeechCommandsExported;
        set => SetField(ref _NumberOfSpeechCommandsExported, value);
    }

    public string Json
    {
        get => _Json;
        set => SetField(ref _Json, value);
    }


    public RelayCommand ExportToFileCommand { get; }

    private string _Json = "{}";
    private SpeechCommandFileContainer? _fileContainer;


    public SpeechCommandExportViewModel(ILogger<SpeechCommandExportViewModel> logger)
    {
        this.logger = logger;
        ExportToFileCommand = new RelayCommand(ExportToFile, CanExportToFile);
    }

    /// <summary>
    /// Besides storing the value, the setter refreshes CanExecute so controls bound to
    /// ExportToFileCommand update once commands are prepared.
    /// </summary>
    private SpeechCommandFileContainer? fileContainer
    {
        get => _fileContainer;
        set
        {
            SetField(ref _fileContainer, value);
            ExportToFileCommand.InvokeCanExecuteChanged();
        }
    }
    public void PrepareItemsForExport(IEnumerable<SpeechCommand> speechCommands)
    {
        logger.LogInformation("Creates json of the {numberOfSpeechCommands} SpeechCommands", speechCommands.Count());
        var file = new SpeechCommandFileContainer(speechCommands);
        // Formatting.None yields single-line JSON, and this same text is what ExportToFile writes.
        Json = JsonConvert.SerializeObject(file, Formatting.None);
        NumberOfSpeechCommandsExported = file.SpeechCommands.Count();
        fileContainer = file;
    }

    /// <summary>
    /// False until PrepareItemsForExport has stored a container holding at least one command; the
    /// parameter is not used.
    /// </summary>
    public bool CanExportToFile(object? o)
    {
        if (fileContainer == null)
            return false;

        if (fileContainer.SpeechCommands == null)
        {
            return false;
        }

        if(fileContainer.SpeechCommands.Count() == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Proposes a default file name stamped with the local date and time in yyyy-MM-dd HH-mm-ss
    /// form; a cancelled dialog writes nothing, and a write failure is logged and shown in a
    /// message box rather than thrown.
    /// </summary>
    public void ExportToFile(object? o)
    {
        var saveFileDialog = new SaveFileDialog();
        var dateTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
        saveFileDialog.FileName = $"Mibevex Commands {dateTimeStamp}.mibevex";
        bool? success = saveFileDialog.ShowDialog();
        if (success != true)
        {
            return;
        }

        string filename = saveFileDialog.FileName;
        try
        {
            File.WriteAllText(filename, Json, Encoding.UTF8);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to save SpeechCommands to file: {file}", filename);
            MessageBox.Show($"Failed to save the SpeechCommands to file: {filename}. \n\n{ex.Message}",
                "Failed to save SpeechCommands",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
    }
}
