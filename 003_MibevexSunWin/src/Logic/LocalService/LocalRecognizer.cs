/*
 * Runs offline speech recognition: microphone audio is pushed into a decoder built by the factory,
 * and the decoder's partial and final utterance events become RecognitionResult events carrying
 * post-processed text. RunAsync owns the decoder for one session and polls every 50 ms. Stop asks
 * the decoder to finish the audio it already has, while ForceStopAsync or Dispose makes the loop
 * exit at once. State moves from Ready to Connecting, Dictating, Eos after a stop, and back to
 * Ready. All results from one RunAsync share a session id, and partial results share a recognition
 * id with the final result that follows them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.AudioIn;
using Mibevex.Kaldi;
using Mibevex.Sun.Shared.DanishBuiltInPostProcess;
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.LocalService;

public class LocalRecognizer : BaseNotifyPropertyChanged, IRecognizer
{
    private RecognizerState _State;
    public RecognizerState State
    {
        get => _State;
        private set
        {
            SetField(ref _State, value);
        }
    }

    public AvailableRecognizerModel RecognizerModel { get; }

    public event EventHandler<RecognitionResult> OnRecognition;
    public event EventHandler OnAudioInputStopped;

    /// <summary>
    /// Shared by the partial results and the final result of one utterance; replaced after each
    /// final result is sent.
    /// </summary>
    private Guid currentRecognitionId = Guid.NewGuid();
    /// <summary>
    /// Replaced at the start of every RunAsync, so each dictation session gets its own id.
    /// </summary>
    private Guid currentSessionId = Guid.NewGuid();
    private readonly KaldiFasterDecoderFactory factory;
        
    public LocalRecognizer(KaldiFasterDecoderFactory factory, AvailableRecognizerModel recognizerModel, LocalPostProcessorSettings localPostProcessorSettings)
    {
        State = RecognizerState.Ready;
        this.factory = factory;
        RecognizerModel = recognizerModel;
        // The post-processor is built once from the settings' flags and normalises every
        // transcript this instance emits.
        postProcessing = new PostProcessing(localPostProcessorSettings.Prescription, localPostProcessorSettings.InsertDots, localPostProcessorSettings.BloodPressure, 
            localPostProcessorSettings.Oftalmologi, localPostProcessorSettings.Medicine, localPostProcessorSettings.AnatomicAndClassificationSystem,
            localPostProcessorSettings.Replacement, localPostProcessorSettings.Abbreviations);
    }

    public async Task RunAsync(IMicrophone microphone, string microphoneName, CancellationToken cancellationToken)
    {
        State = RecognizerState.Connecting;
        // Both flags are cleared so that an instance stopped earlier can run again.
        stop = false;
        foreceStop = false;
        currentSessionId = Guid.NewGuid();
        // The decoder lives only for this session; it is disposed when the loop ends, after the
        // handlers are detached.
        using (var decoder = factory.CreateDecoder())
        {
            // feed the microphone audio to the decoder
            var onRawAudioAvailable = new EventHandler<byte[]>( (s,e) =>
            {
                // Each raw byte buffer from the microphone goes straight to the decoder on the
                // microphone's event thread.
                decoder.Advance(e);
            });
            microphone.OnRawAudioAvailable += onRawAudioAvailable;
            microphone.OnAudioInputStopped += Microphone_OnAudioInputStopped;

            // subscribe to decoder result recognition
            decoder.OnPartialUtteranceRecognition += Decoder_OnPartialRecognition;
            decoder.OnUtteranceRecognition += Decoder_OnUtteranceRecognition;

            // Recording starts only after all handlers are attached, so the first audio buffers
            // reach the decoder.
            microphone.StartRecording();
            State = RecognizerState.Dictating;
            // The loop ends when the decoder reports it is closed, normally after EndOfAudio has
            // been processed, or at once on a force stop; the 50 ms delay bounds how long a stop
            // request waits before it is seen.
            while (!decoder.IsClosed && !foreceStop)
            {
                if(stop)
                {
                    State = RecognizerState.Eos;
                    // Audio is detached before EndOfAudio, so no buffer reaches the decoder after
                    // it has been told the audio ended.
                    microphone.OnRawAudioAvailable -= onRawAudioAvailable;
                    decoder.EndOfAudio();
                }
                await Task.Delay(50);
            }
            // Detaching here also covers a force stop, where the stop branch may never have run.
            microphone.OnRawAudioAvailable -= onRawAudioAvailable;
            microphone.OnAudioInputStopped -= Microphone_OnAudioInputStopped;

            decoder.OnUtteranceRecognition -= Decoder_OnUtteranceRecognition;
            decoder.OnPartialUtteranceRecognition -= Decoder_OnPartialRecognition;
        }
        State = RecognizerState.Ready;
    }

    /// <summary>
    /// The microphone ending its input is handled like a user Stop and then forwarded to this
    /// class's listeners.
    /// </summary>
    private void Microphone_OnAudioInputStopped(object sender, EventArgs e)
    {
        Stop();
        OnAudioInputStopped?.Invoke(sender, e);
    }

    public void Stop()
    {
        stop = true;
    }

    public Task ForceStopAsync(CancellationToken cancellationToken)
    {
        foreceStop = true;
        return Task.CompletedTask;
    }

    private void Decoder_OnPartialRecognition(object sender, PartialUtteranceRecognition e)
    {
        // Empty partial hypotheses are skipped; the words are joined by single spaces, e.g.
        // "hello" and "world" give "hello world", and the result carries Final false and no
        // segment length.
        if (e.Words.Length != 0)
        {
            var transcript = string.Join(" ", e.Words.Select(w => w.Orthography));

            OnRecognition?.Invoke(this, new RecognitionResult
            {
                Id = currentRecognitionId,
                SegmentStart = e.StartTime.TotalSeconds,
                SessionId = currentSessionId,
                Status = RecognitionStatus.Success,
                Result = new Result
                {
                    Final = false,
                    Hypotheses =
                    [
                        new Hypothesis
                        {
                            Likelihood = 0,
                            Transcript = transcript,
                            ProcessedTranscript = postProcessing.NormalizeText(transcript)
                        }
                    ]
                }
            });
        }
    }

    private void Decoder_OnUtteranceRecognition(object sender, UtteranceRecognition e)
    {
        // Results with no n-best entry or an empty best entry are skipped, so the recognition id
        // is renewed only when a final result is actually sent.
        if (e.NBestResults.Length != 0 && e.NBestResults[0].Words.Count() > 0)
        {
            OnRecognition?.Invoke(this, new RecognitionResult
            {
                Id = currentRecognitionId,
                SegmentStart = e.StartTime.TotalSeconds,
                SegmentLength = e.NBestResults.First().Length.TotalSeconds,
                SessionId = currentSessionId,
                Status = RecognitionStatus.Success,
                Result = new Result
                {
                    Final = true,
                    Hypotheses =
                    [
                        new Hypothesis
                        {
                            Likelihood = 0,
                            Transcript = e.GetBestSentence(),
                            ProcessedTranscript = postProcessing.NormalizeText(e.GetBestSentence())
                        }
                    ]
                }
            });
            // A new id after each final result makes the following partial results belong to the
            // next utterance.
            currentRecognitionId = Guid.NewGuid();
        }
    }

    #region Dispose
    private bool disposed;
    private bool stop;
    private bool foreceStop;
    private PostProcessing postProcessing;

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose( bool disposing )' method
        foreceStop = true;
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    // https://docs.microsoft.com/en-us/dotnet/api/system.gc.suppressfinalize
    // TLDR: calling Dispose(true), and not calling the finalize method
    protected virtual void Dispose(bool disposing)
    {
        // Only records disposal; repeated calls do nothing further.
        if(!disposed)
        {
            disposed = true;
        }
    }
    #endregion
}
