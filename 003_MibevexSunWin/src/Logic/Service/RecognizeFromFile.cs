/*
 * Runs a speech recognizer over an audio file instead of a live microphone and collects the
 * transcript. Run converts the file to a temporary copy, wraps it as a fake microphone, creates a
 * recognizer from the selected model and awaits it. Results are queued by the recognition handler
 * and drained by a background loop that is started each time the recognizer reports the Dictating
 * state. Final results are parsed into actions, turned into text and appended to RecognitionText
 * on the UI dispatcher. When the file ends the recognizer is stopped, and the finally block of Run
 * detaches the handlers, disposes everything and deletes the temporary file.
 */
using Mibevex.AudioIn;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Service.SpeechCommands;
using Mibevex.SunWin.Model;
using Mibevex.SunWin.View.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Service
{
    public class RecognizeFromFile : BaseNotifyPropertyChanged
    {
        private readonly Interface.IPrepareTextForInsertion prepareTextForInsertion;
        private readonly RecognizerModelManager recognizerModelManager;
        private readonly Service.SpeechCommands.RecognitionToActionParser recognitionToActionParser;
        private readonly ILogger<LiveRecognition> logger;
        /// <summary>
        /// Incremented on each change seen while Dictating. A HandleRecognitions loop stops once
        /// this no longer equals the value it started with, so only the newest loop consumes the
        /// queue.
        /// </summary>
        private int startCounter;

        private string _File = "";
        public string File
        {
            get => _File;
            set
            {
                SetField(ref _File, value);
                // CanRun depends on File naming an existing file, so listeners are told that it
                // may have changed.
                this.OnPropertyChanged(nameof(this.CanRun));
            }
        }

        private string _RecognitionText = "";
        public string RecognitionText
        {
            get => this._RecognitionText;
            set
            {
                SetField(ref _RecognitionText, value);
            }
        }

        private ObservableCollection<(string, RecognitionResult)> _Recognitions = new ObservableCollection<(string, RecognitionResult)>();
        public ObservableCollection<(string, RecognitionResult)> Recognitions
        {
            get => this._Recognitions;
            set
            {
                SetField(ref _Recognitions, value);
            }
        }

        private bool _IsExporting;
        public bool IsExporting
        {
            get => this._IsExporting;
            set
            {
                SetField(ref _IsExporting, value);
            }
        }

        private TimeSpan _AudioFileDuration;
        public TimeSpan AudioFileDuration
        {
            get => this._AudioFileDuration;
            set
            {
                SetField(ref _AudioFileDuration, value);
            }
        }

        private TimeSpan _LatestRecognitionTime;
        public TimeSpan LatestRecognitionTime
        {
            get => this._LatestRecognitionTime;
            set
            {
                SetField(ref _LatestRecognitionTime, value);
            }
        }

        /// <summary>
        /// Filled by Recognizer_OnRecognition and emptied by HandleRecognitions, which runs through
        /// Task.Run, so the two sides may be on different threads.
        /// </summary>
        private ConcurrentQueue<RecognitionResult> recognitionQueue = new();

        private bool _IsRunning;
        public bool IsRunning
        {
            get => this._IsRunning;
            set
            {
                SetField(ref _IsRunning, value);
                this.OnPropertyChanged(nameof(this.CanRun));
            }
        }

        public bool CanRun
        {
            get
            {
                // False while running, when no live model is selected, or when File is empty or
                // names no existing file.
                return this.recognizerModelManager.SelectedLiveRecognizerModel != null
                    && !this.IsRunning
                    && System.IO.File.Exists(this.File);
            }
        }

        /// <summary>
        /// Reports Offline whenever no recognizer exists, both before Run and after its cleanup.
        /// </summary>
        public RecognizerState State => this.currentRecognizer?.State ?? RecognizerState.Offline;

        public RecognizeFromFile(Mibevex.SunWin.Logic.Interface.IPrepareTextForInsertion prepareTextForInsertion, RecognizerModelManager recognizerModelManager, Service.SpeechCommands.RecognitionToActionParser recognitionToActionParser, ILogger<LiveRecognition> logger) 
        {
            this.prepareTextForInsertion = prepareTextForInsertion;
            this.recognizerModelManager = recognizerModelManager;
            this.recognitionToActionParser = recognitionToActionParser;
            this.logger = logger;

            this.recognizerModelManager.PropertyChanged +=RecognizerModelManager_PropertyChanged;
        }

        private void RecognizerModelManager_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any change on the model manager may change the selected model, so CanRun is
            // re-evaluated for every property.
            this.OnPropertyChanged("CanRun");
        }

        public void Stop()
        {
            // Does nothing before Run has created a recognizer or after its cleanup has cleared
            // it.
            if (this.currentRecognizer != null)
            {
                this.currentRecognizer.Stop();
            }
        }

        public void ForceStop()
        {
            // The caller does not wait, and an exception from ForceStopAsync is not observed here.
            Task.Run(async () => await this.ForceStopAsync());
        }

        public async Task ForceStopAsync(CancellationToken token = default)
        {
            if (this.currentRecognizer != null)
            {
                await this.currentRecognizer.ForceStopAsync(token);
            }
        }

        public async Task Run()
        {
            if (!this.CanRun)
            {
                this.logger.LogInformation("Failed to start recognize from file");
                return;
            }
            else if (this.recognizerModelManager.SelectedLiveRecognizerModel == null)
            {
                this.logger.LogInformation("Failed to start recognize from file");
                return;
            }
            else if(this.IsRunning)
            {
                return;
            }

            // Set before the first await. The returns inside the try below still reach the finally
            // block, which clears it.
            this.IsRunning = true;

            this.logger.LogInformation("Starts recognizing from file: " + this.File);

            // Clears the outputs of any previous run, so a new file starts from an empty
            // transcript and zero times.
            this.RecognitionText = "";
            this.LatestRecognitionTime = default;
            this.AudioFileDuration = default;
            this.Recognitions.Clear();

            string resampledFile = Path.GetTempFileName();
            NAudio.Wave.WaveFileReader? wav = null;
            Interface.IRecognizer? recognizer = null;
            try
            {
                // A path without an extension yields an empty string rather than null, so nothing
                // is appended.
                string extension = Path.GetExtension(this.File) ?? ".wav";

                // GetTempFileName creates an empty file. That file is deleted and its name is
                // reused with the input's extension appended, for example "tmpA1B2.tmp" becomes
                // "tmpA1B2.tmp.mp3".
                System.IO.File.Delete(resampledFile);
                resampledFile += extension;

                this.logger.LogInformation("Uses temporeary resample file: " + resampledFile);

                try 
                {
                    // Conversion failures are shown as an unsupported format and end the run
                    // through the finally block.
                    wav = AudioConverter.GetWavStream(this.File, true, resampledFile, this.logger);
                }
                catch(Exception ex)
                {
                    this.logger.LogWarning(ex, "Failed to convert audio file to known format. Unsupported file format: " + File);
                    MessageBox.Show(Localize.Value<string>("RecognizeFromFile.UnsupportedAudioFile.Message"), Localize.Value<string>("RecognizeFromFile.UnsupportedAudioFile.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The file is presented as a microphone so the recognizer runs as it does in live
                // dictation. Its end-of-file event is what stops recognition.
                this.currentAudioInput = new WavFileAsMicrophone(SunWin.Model.Constants.DefaultMicrophoneSettings, wav);
                this.currentAudioInput.OnEndOfFile += CurrentAudioInput_OnEndOfFile;

                try 
                { 
                    // For a local model, the name of a missing file from a FileNotFoundException
                    // is added below the error message. Online models get a message with only the
                    // model name.
                    recognizer = await this.recognizerModelManager.CreateRecognitionService(this.recognizerModelManager.SelectedLiveRecognizerModel);
                }
                catch(Exception ex)
                {
                    this.logger.LogError(ex, "Failed to create a recognizer");
                    if(this.recognizerModelManager.SelectedLiveRecognizerModel?.IsLocal ?? false)
                    {
                        string message = ex.Message;
                        if(ex is FileNotFoundException fileNotFoundException)
                        {
                            message += Environment.NewLine + Environment.NewLine + fileNotFoundException.FileName;
                        }
                        MessageBox.Show(
                            string.Format(Localize.Value<string>("RecognizeFromFile.CouldNotStartLocalRecognizer.Message"), this.recognizerModelManager.SelectedLiveRecognizerModel?.Name, message), 
                            Localize.Value<string>("RecognizeFromFile.CouldNotStartLocalRecognizer.Title"),  
                            MessageBoxButton.OK, 
                            MessageBoxImage.Warning);
                    }
                    else
                    {
                        MessageBox.Show(
                            string.Format(Localize.Value<string>("RecognizeFromFile.CouldNotStartOnlineRecognizer.Message"), this.recognizerModelManager.SelectedLiveRecognizerModel?.Name), 
                            Localize.Value<string>("RecognizeFromFile.CouldNotStartOnlineRecognizer.Title"), 
                            MessageBoxButton.OK, 
                            MessageBoxImage.Warning);
                    }
                    return;
                }

                // Handlers are attached and currentRecognizer is set before RunAsync, because
                // Recognizer_PropertyChanged reads the recognizer's State to start the queue loop.
                recognizer.OnRecognition += this.Recognizer_OnRecognition;
                recognizer.PropertyChanged += this.Recognizer_PropertyChanged;
                this.currentRecognizer = recognizer;
                await recognizer.RunAsync(this.currentAudioInput, this.File, CancellationToken.None);
                // AudioFileDuration is recorded when the file ends. If the end was never reached,
                // it is still zero from the reset above.
                this.LatestRecognitionTime = this.AudioFileDuration;
            }
            finally 
            {
                // Runs on every exit from the try, including the early returns after a failed
                // conversion or recognizer creation. Handlers are detached before disposal.
                if (recognizer != null)
                {
                    recognizer.OnRecognition -= this.Recognizer_OnRecognition;
                    recognizer.PropertyChanged -= this.Recognizer_PropertyChanged;
                    recognizer.Dispose();
                }
                // Clearing this also ends the first loop in HandleRecognitions, whose condition
                // checks it.
                this.currentRecognizer = null;
                if(this.currentAudioInput != null)
                {
                    this.currentAudioInput.OnEndOfFile -= CurrentAudioInput_OnEndOfFile;
                    this.currentAudioInput.Dispose();
                    this.currentAudioInput = null;
                }
                // The temporary file may not exist if the conversion never wrote it.
                if (System.IO.File.Exists(resampledFile))
                {
                    this.logger.LogInformation("Deletes temporeary resample file: " + resampledFile);
                    System.IO.File.Delete(resampledFile);
                }

                this.IsRunning = false;
                // State derives from currentRecognizer, which has just been cleared, so it now
                // reports Offline.
                this.OnPropertyChanged(nameof(this.State));
            }
        }

        private Interface.IRecognizer? currentRecognizer;
        private WavFileAsMicrophone? currentAudioInput;

        private void CurrentAudioInput_OnEndOfFile(object? sender, EventArgs e)
        {
            if (this.currentAudioInput != null)
            {
                // The duration is the amount the fake microphone delivered before the end. The
                // handler detaches itself so that it runs at most once per input.
                this.AudioFileDuration = TimeSpan.FromMilliseconds(this.currentAudioInput.GetMillisecondsRecorded());
                this.currentAudioInput.OnEndOfFile -= this.CurrentAudioInput_OnEndOfFile;
            }
            // Uses Stop rather than ForceStop, so the recognizer can finish and RunAsync in Run
            // can return.
            this.Stop();
        }

        private void Recognizer_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Relays each recognizer property under the same name, so bindings to State on this
            // class refresh.
            this.OnPropertyChanged(e.PropertyName);
            if(this.currentRecognizer?.State == RecognizerState.Dictating)
            {
                // For example, a second change while still Dictating moves the counter from 1 to
                // 2, and the loop started at 1 exits at its next check.
                this.startCounter++;
                Task.Run(async () => await this.HandleRecognitions());
            }
        }

        private void Recognizer_OnRecognition(object? sender, RecognitionResult recognitionResult)
        {
            // Only queues the result; it is handled later by HandleRecognitions, not inside the
            // recognizer's callback.
            this.recognitionQueue.Enqueue(recognitionResult);
        }

        /// <summary>
        /// Must only be started when dictation has started
        /// </summary>
        private async Task HandleRecognitions()
        {
            int taskStartCounter = this.startCounter;
            // Recognitions still queued while in Eos are drained; once the recognizer is cleared
            // or leaves these states, the newest loop handles what is left below.
            while (taskStartCounter == this.startCounter && this.currentRecognizer != null && (this.currentRecognizer?.State == RecognizerState.Dictating || this.currentRecognizer?.State == RecognizerState.Eos))
            {
                if (this.recognitionQueue.TryDequeue(out var recognitionResult))
                {
                    this.HandleRecognition(recognitionResult);
                }
                else
                {
                    // With an empty queue the loop polls every 20 ms, so a result can wait about
                    // that long before it is handled.
                    await Task.Delay(20);
                }
            }
            // Drains whatever is left after the recognizer stopped or was cleared, unless a newer
            // loop has taken over.
            while (taskStartCounter == this.startCounter && this.recognitionQueue.TryDequeue(out var recognitionResult))
            {
                this.HandleRecognition(recognitionResult);
            }
        }

        private void HandleRecognition(RecognitionResult recognitionResult)
        {
            // Only final results are used; partial hypotheses are ignored.
            if (recognitionResult.Result.Final)
            {
                // Progress is the end of the segment in seconds, for example a start of 12.5 plus
                // a length of 3.0 gives 15.5 s.
                this.LatestRecognitionTime = TimeSpan.FromSeconds(recognitionResult.SegmentStart + recognitionResult.SegmentLength);

                // Uses the processed transcript of the first hypothesis, with the selected model's
                // id or Guid.Empty when none is selected.
                SpeechActionResults actionResults = this.recognitionToActionParser.Parse(recognitionResult.Result.Hypotheses[0].ProcessedTranscript, this.recognizerModelManager.SelectedLiveRecognizerModel?.Id ?? Guid.Empty);
                string result = this.GetText(actionResults.Actions);

                this.Recognitions.Add((result, recognitionResult));

                this.AppendText(result);
            }
        }

        private string GetText(List<BaseAction> actions)
        {
            // Models a text box that holds the transcript so far, with the caret at its end. Each
            // action's text is formatted against that context, then inserted at the caret, which
            // advances by the inserted length.
            SunTextBox textBox = new SunTextBox(this.RecognitionText, this.RecognitionText.Length);

            foreach (var action in actions)
            {
                string actionText = GetText(action);

                actionText = this.prepareTextForInsertion.Format(actionText, textBox);

                textBox = new SunTextBox(textBox.Text.Insert(textBox.Caret, actionText), textBox.Caret + actionText.Length);
            }

            // Returns only the added part, for example "Hello world" after "Hello" gives " world".
            return textBox.Text.Substring(this.RecognitionText.Length);
        }

        private static string GetText(BaseAction action)
        {
            string result = "";
            if(action is ActionText actionText)
            {
                result = actionText.Text;
            }
            else if(action is ActionKeypress actionKeypress)
            {
                // Tab and Return map to their characters. Any other key is inserted as its enum
                // name, for example SPACE gives the text "SPACE". Action types other than text and
                // key presses give an empty string.
                switch(actionKeypress.Key)
                {
                    case VirtualKeyCode.TAB:
                        result = "\t";
                        break;
                    case VirtualKeyCode.RETURN:
                        result = Environment.NewLine;
                        break;
                    default:
                        result = actionKeypress.Key.ToString();
                        break;
                }
            }

            return result;
        }

        private void AppendText(string text)
        {
            // Invoke waits for the UI thread to append. If there is no current application, the
            // text is dropped.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                this.RecognitionText += text;
            });
        }
    }
}
