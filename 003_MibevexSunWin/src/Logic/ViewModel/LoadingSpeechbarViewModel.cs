/*
 * Supplies fixed values for every binding of the speechbar window while it loads: recognizer state
 * Offline, initializing and topmost true, every other flag false, empty strings and an empty list,
 * and null commands and volume meter. None of these values ever change, so nothing needs change
 * notifications.
 */
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using System.Collections.Generic;
using System.Windows.Input;

namespace Mibevex.SunWin.Logic.ViewModel;

/// <summary>
/// View model for the loading speechbar window.
/// Returns empty/default values equivalent to "Offline" state.
/// </summary>
public class LoadingSpeechbarViewModel : ViewModelBase
{
    public bool IsWindowTopmost => true;
    public bool IsInitializing => true;
    public bool OfflineMode => false;
    /// <summary>
    /// Offline is shown while OfflineMode is false, so the window shows an offline state without
    /// offline mode.
    /// </summary>
    public RecognizerState State => RecognizerState.Offline;
    public string Username => "";
    public bool IsLoggedIn => false;
    public bool IsLoggingIn => false;
    public bool IsConnectedToServer => false;
    public bool IsCheckingConnection => false;
    public bool IsUpdatingRecognizerModels => false;
    public bool IsRecognizerModelSelected => false;
    public bool ContactAdministratorToGetAccessToModels => false;
    public string PartialRecognition => "";
    public string LangaugeModel => "";
    public bool ShowInfo => false;
    /// <summary>
    /// A new empty list is returned on each read.
    /// </summary>
    public List<SpeechActionCommandResult> ExecutedSpeechCommands => new List<SpeechActionCommandResult>();
    /// <summary>
    /// null! only silences nullable warnings; bindings to these commands receive null, so bound
    /// controls run nothing.
    /// </summary>
    public ICommand ToggleRecognizerCommand { get; } = null!;
    public ICommand StartRecognizerCommand { get; } = null!;
    public ICommand StopRecognizerCommand { get; } = null!;
    public ICommand LoginCommand { get; } = null!;
    public ICommand CheckServerConnectionCommand { get; } = null!;
    public ICommand HelpCommand { get; } = null!;
    public ICommand OpenSettingsCommand { get; } = null!;
    /// <summary>
    /// Null as well, so any view bound to the volume meter has no data context from it.
    /// </summary>
    public object VolumeMeterVM { get; } = null!;
}
