/*
 * Runs one speech-recognition pass over a WAV stream by feeding it to a recognizer as if it were a
 * microphone, and collects each final result as text paired with the raw result for binding. Run
 * checks CanRun, creates a recognizer from the selected live model, hooks its recognition event
 * and the input's end-of-file event, then awaits the recognizer. Its finally block unhooks and
 * disposes both and clears IsRunning. End of file calls Stop so the recognizer can finish. Each
 * final result is parsed into actions, turned into text against a virtual text box, and appended
 * to Recognitions.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Service
{
    public class RecognizeFromMemoryStream : BaseNotifyPropertyChanged
    {
        private readonly IPrepareTextForInsertion _prepareTextForInsertion;
        private readonly RecognizerModelManager _recognizerModelManager;
        private readonly RecognitionToActionParser _recognitionToActionParser;
        private readonly ILogger<LiveRecognition> _logger;

        public RecognizeFromMemoryStream(IPrepareTextForInsertion prepareTextForInsertion, RecognizerModelManager recognizerModelManager, RecognitionToActionParser recognitionToActionParser, ILogger<LiveRecognition> logger)
        {
            _prepareTextForInsertion = prepareTextForInsertion;
            _recognizerModelManager = recognizerModelManager;
            _recognitionToActionParser = recognitionToActionParser;
            _logger = logger;
            _Recognitions = [];
        }

        /// <summary>
        /// Each entry pairs the text built from one final result's actions with that result; the
        /// collection is cleared at the start of every run.
        /// </summary>
        private ObservableCollection<(string, RecognitionResult)> _Recognitions;
        public ObservableCollection<(string, RecognitionResult)> Recognitions
        { get => _Recognitions; set => SetField(ref _Recognitions, value); }

        /// <summary>
        /// End of the latest final segment: start plus length in seconds, so a segment at 2.5
        /// lasting 1.0 gives 3.5 s. Reset to zero when a run starts.
        /// </summary>
        private TimeSpan _LatestRecognitionTime;
        public TimeSpan LatestRecognitionTime
        { get => _LatestRecognitionTime; set => SetField(ref _LatestRecognitionTime, value); }

        private bool _IsRunning = false;
        public bool IsRunning
        {
            get => _IsRunning;
            // CanRun depends on IsRunning, so its change is raised here too.
            set { _ = SetField(ref _IsRunning, value); OnPropertyChanged(nameof(CanRun)); }
        }
        /// <summary>
        /// Also false while no live model is selected.
        /// </summary>
        public bool CanRun => _recognizerModelManager.SelectedLiveRecognizerModel != null && !IsRunning;

        /// <summary>
        /// Changes inside the recognizer are not forwarded; a State change is raised only when Run
        /// finishes.
        /// </summary>
        public Model.RecognizerState State => currentRecognizer?.State ?? Model.RecognizerState.Offline;

        /// <summary>
        /// Set only once the recognizer exists and is hooked, and cleared in Run's finally, so Stop
        /// and ForceStop do nothing outside that window.
        /// </summary>
        private IRecognizer? currentRecognizer;
        private WavFileAsMicrophone? currentAudioInput;

        public void Stop()
        {
            currentRecognizer?.Stop();
        }

        public void ForceStop()
        {
            // Not awaited: the caller returns at once and sees no exception from the forced stop.
            _ = Task.Run(async () => { await ForceStopAsync(); });
        }

        public async Task ForceStopAsync(CancellationToken token = default)
        {
            if (currentRecognizer != null)
            {
                await currentRecognizer.ForceStopAsync(token);
            }
        }

        public async Task Run(WaveFileReader audioStream, Guid sessionId)
        {
            // Logs and returns when a run is active or no live model is selected.
            if (!CanRun || _recognizerModelManager.SelectedLiveRecognizerModel == null)
            {
                _logger.LogInformation("Failed to start recognizing from reported word audio");
                return;
            }
            
            if (IsRunning)
            {
                return;
            }
            
            
            // Set before the first await, so a call made while this run is awaiting sees CanRun
            // false and returns.
            IsRunning = true;
            _logger.LogInformation("Starts recognizing from reported word audio");

            LatestRecognitionTime = TimeSpan.Zero;
            Recognitions.Clear();

            IRecognizer? recognizer = null;
            try
            {
                currentAudioInput = new WavFileAsMicrophone(Constants.DefaultMicrophoneSettings, audioStream);
                currentAudioInput.OnEndOfFile += CurrentAudioInput_OnEndOfFile;
                try
                {
                    // A failure here is logged and shown in a message box, then Run returns; the
                    // finally block still disposes the audio input and clears IsRunning.
                    recognizer = await _recognizerModelManager.CreateRecognitionService(_recognizerModelManager.SelectedLiveRecognizerModel, sessionId, true);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to create a recognizer for reported word audio");

                    // Local models show the exception text, plus the missing file's name for a
                    // FileNotFoundException; other models get a message with only the model name.
                    if (_recognizerModelManager.SelectedLiveRecognizerModel?.IsLocal ?? false)
                    {
                        string message = ex.Message;
                        if (ex is FileNotFoundException fileNotFoundException)
                        { message += Environment.NewLine + Environment.NewLine + fileNotFoundException.FileName; }
                        _ = MessageBox.Show(string.Format(Localize.Value<string>("RecognizeFromFile.CouldNotStartLocalRecognizer.Message"), _recognizerModelManager.SelectedLiveRecognizerModel?.Name, message), Localize.Value<string>("RecognizeFromFile.CouldNotStartLocalRecognizer.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        _ = MessageBox.Show(string.Format(Localize.Value<string>("RecognizeFromFile.CouldNotStartOnlineRecognizer.Message"), _recognizerModelManager.SelectedLiveRecognizerModel?.Name), Localize.Value<string>("RecognizeFromFile.CouldNotStartOnlineRecognizer.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    return;
                }
                // The handler is attached before RunAsync starts, so no result is missed.
                recognizer!.OnRecognition += Recognizer_OnRecognition;
                currentRecognizer = recognizer;
                // Uses no cancellation token; the run ends when the recognizer finishes, after
                // Stop from end of file or after ForceStop.
                await (recognizer).RunAsync(currentAudioInput, "reported_word.wav", CancellationToken.None);
            }
            finally
            {
                // Null when creation failed, so only the audio input needs cleanup.
                if (recognizer != null)
                {
                    recognizer!.OnRecognition -= Recognizer_OnRecognition;
                    recognizer.Dispose();
                }
                currentRecognizer = null;
                if (currentAudioInput != null)
                {
                    currentAudioInput.OnEndOfFile -= CurrentAudioInput_OnEndOfFile;
                    currentAudioInput.Dispose();
                    currentAudioInput = null;
                }
                IsRunning = false;
                OnPropertyChanged(nameof(State));
            }
        }

        private void CurrentAudioInput_OnEndOfFile(object? sender, EventArgs e)
        {
            // Unhooks first, so a repeated end-of-file signal calls Stop only once.
            if (currentAudioInput != null) { currentAudioInput.OnEndOfFile -= CurrentAudioInput_OnEndOfFile; }
            Stop();
        }

        private void Recognizer_OnRecognition(object? sender, RecognitionResult recognitionResult)
        {
            HandleRecognition(recognitionResult);
        }

        private void HandleRecognition(RecognitionResult recognitionResult)
        {
            // Partial results are ignored, and only the first hypothesis of a final result is
            // parsed.
            if (recognitionResult.Result.Final)
            {
                LatestRecognitionTime = TimeSpan.FromSeconds(recognitionResult.SegmentStart + recognitionResult.SegmentLength);
                // Passes Guid.Empty as the model id when no model is selected.
                SpeechActionResults result = _recognitionToActionParser.Parse(recognitionResult.Result.Hypotheses[0].ProcessedTranscript, _recognizerModelManager.SelectedLiveRecognizerModel?.Id ?? Guid.Empty, null);
                string text = GetText(result.Actions);
                Recognitions.Add((text, recognitionResult));

                
            }
        }

        private string GetText(List<Mibevex.Sun.Shared.SpeechCommands.BaseAction> actions)
        {
            // Starts empty with the caret at 0. Each action's text is formatted against the
            // current text and caret, inserted at the caret, and the caret moves past it: with
            // "ab" and caret 2, inserting "c" gives "abc" and caret 3.
            SunTextBox sunTextBox = new("", 0);
            foreach (Mibevex.Sun.Shared.SpeechCommands.BaseAction action in actions)
            {
                string text = GetText(action);
                text = _prepareTextForInsertion.Format(text, sunTextBox);
                sunTextBox = new(sunTextBox.Text.Insert(sunTextBox.Caret, text), sunTextBox.Caret + text.Length);
            }
            return sunTextBox.Text;
        }

        /// <summary>
        /// Actions other than text or keypress give an empty string. Keys other than Tab and Return
        /// give the enum name, so Escape yields "ESCAPE".
        /// </summary>
        private static string GetText(Mibevex.Sun.Shared.SpeechCommands.BaseAction action)
        {
            string text = "";
            if (action is Mibevex.Sun.Shared.SpeechCommands.ActionText actionText)
            {
                text = actionText.Text;
            }
            else if (action is Model.ActionKeypress actionKeyboard)
            {
                switch (actionKeyboard.Key)
                {
                    case VirtualKeyCode.TAB:
                        text = "\t";
                        break;
                    case VirtualKeyCode.RETURN:
                        text = Environment.NewLine;
                        break;
                    default:
                        text = actionKeyboard.Key.ToString();
                        break;
                }
            }
            return text;
        }
    }
}
