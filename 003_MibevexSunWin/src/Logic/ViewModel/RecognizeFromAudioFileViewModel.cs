/*
 * Exposes the state of an audio-file recognition service to the view. It adds formatted times, a
 * completion percentage and a flag for when no recognizer models are available, and it holds the
 * injected start, stop and export commands. Property change events from the model manager and the
 * file recognizer are re-raised under the same names, so bindings on the pass-through properties
 * refresh. Notifications for the derived properties are raised alongside them.
 */
using System.Windows;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.ViewModel;

public class RecognizeFromAudioFileViewModel : ViewModelBase
{
    private readonly RecognizerModelManager recognizerModelManager;
    private readonly RecognizeFromFile recognizeFromFile;

    public RecognizerState State => recognizeFromFile.State;
    public bool IsExporting => recognizeFromFile.IsExporting;
    public bool IsRunning => recognizeFromFile.IsRunning;
    public string RecognitionText => recognizeFromFile.RecognitionText;
    /// <summary>
    /// The "hh" format shows only the hours component (0 to 23), so any whole days in the span are
    /// not displayed.
    /// </summary>
    public string LatestRecognitionTime => recognizeFromFile.LatestRecognitionTime.ToString(@"hh\:mm\:ss");
    public string AudioFileDuration => recognizeFromFile.AudioFileDuration.ToString(@"hh\:mm\:ss");

    /// <summary>
    /// The added 0.01 seconds keeps the divisor above zero when no duration is known. Example: 30 s
    /// recognized of a 120 s file gives 30 / 120.01 × 100 ≈ 25.0. At the end of the file the value
    /// is just under 100.
    /// </summary>
    public double AudioFileCompletion => recognizeFromFile.LatestRecognitionTime.TotalSeconds / (recognizeFromFile.AudioFileDuration.TotalSeconds + 0.01) * 100.0;

    /// <summary>
    /// True only once the model list exists and is empty. A null list, meaning not yet loaded,
    /// gives false.
    /// </summary>
    public bool ContactAdministratorToGetAccessToModels => recognizerModelManager.RecognizerModels != null && recognizerModelManager.RecognizerModels.Count() == 0;
    public string File
    {
        // The value is stored on the recognition service. This setter raises no notification
        // itself, so a refresh comes only through the forwarding set up in the constructor.
        get => recognizeFromFile.File; set => recognizeFromFile.File = value;
    }
    public RecognizeFromFileCommand RecognizeFromFileCommand { get; private set; }
    public StopRecognizeFromFileCommand StopRecognizeFromFileCommand { get; private set; }
    public ExportAudioFileRecognitionToCsvCommand ExportAudioFileRecognitionToCsvCommand { get; private set; }
    public ExportAudioFileRecognitionToSrtCommand ExportAudioFileRecognitionToSrtCommand { get; private set; }
    public ExportAudioFileRecognitionToTextCommand ExportAudioFileRecognitionToTextCommand { get; private set; }
    public ExportAudioFileRecognitionToVttCommand ExportAudioFileRecognitionToVttCommand { get; private set; }
    public ExportAudioFileRecognitionToClipboardCommand ExportAudioFileRecognitionToClipboardCommand { get; private set; }

    public RecognizeFromAudioFileViewModel(
        RecognizerModelManager recognizerModelManager,
        RecognizeFromFile recognizeFromFile,
        RecognizeFromFileCommand RecognizeFromFileCommand,
        StopRecognizeFromFileCommand StopRecognizeFromFileCommand,
        ExportAudioFileRecognitionToCsvCommand ExportAudioFileRecognitionToCsvCommand,
        ExportAudioFileRecognitionToSrtCommand ExportAudioFileRecognitionToSrtCommand,
        ExportAudioFileRecognitionToTextCommand ExportAudioFileRecognitionToTextCommand,
        ExportAudioFileRecognitionToVttCommand ExportAudioFileRecognitionToVttCommand,
        ExportAudioFileRecognitionToClipboardCommand ExportAudioFileRecognitionToClipboardCommand
        )
    {
        this.recognizerModelManager = recognizerModelManager;
        this.recognizeFromFile = recognizeFromFile;
        this.RecognizeFromFileCommand = RecognizeFromFileCommand;
        this.StopRecognizeFromFileCommand = StopRecognizeFromFileCommand;
        this.ExportAudioFileRecognitionToCsvCommand = ExportAudioFileRecognitionToCsvCommand;
        this.ExportAudioFileRecognitionToSrtCommand = ExportAudioFileRecognitionToSrtCommand;
        this.ExportAudioFileRecognitionToTextCommand = ExportAudioFileRecognitionToTextCommand;
        this.ExportAudioFileRecognitionToVttCommand = ExportAudioFileRecognitionToVttCommand;
        this.ExportAudioFileRecognitionToClipboardCommand = ExportAudioFileRecognitionToClipboardCommand;

        

        // Every manager property name is forwarded. The administrator flag is also re-raised on
        // each change because it depends on the manager's model list.
        recognizerModelManager.PropertyChanged += (s, e) =>
        {
            OnPropertyChanged(e.PropertyName);
            OnPropertyChanged(nameof(ContactAdministratorToGetAccessToModels));
        };

        // Forwarding works because the pass-through properties share the service's property names.
        // Completion is re-raised only when one of its two inputs changes.
        recognizeFromFile.PropertyChanged += (s, e) =>
        {
            OnPropertyChanged(e.PropertyName);
            if(e.PropertyName == nameof(recognizeFromFile.LatestRecognitionTime) || e.PropertyName == nameof(recognizeFromFile.AudioFileDuration))
            {
                OnPropertyChanged(nameof(AudioFileCompletion));
            }
        };
    }
}
