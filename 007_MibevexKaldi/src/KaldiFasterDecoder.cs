/*
 * Streams 16-bit little-endian mono PCM audio into a native decoder on its own background thread
 * and raises events with partial and final recognitions. Callers queue byte arrays through Advance
 * and can swap endpoint settings through SetEndpointDetection; both go through concurrent queues
 * that the worker thread drains, so after Create the native decoder pointer is used only from that
 * thread. The worker packs audio into fixed-size chunks and feeds each one. It asks for a partial
 * result at a set interval, and on an endpoint it fetches the final result, shifts its times to
 * the stream position and re-feeds the audio past the recognized span. After EndOfAudio it flushes
 * the remainder plus a short silent tail, emits the last result, frees the decoder and raises
 * OnClosed; Dispose sets a stop flag and joins the thread.
 */
using Mibevex.Kaldi.Native;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Mibevex.Kaldi {
    public class KaldiFasterDecoder : IDisposable {
        /// <summary>
        /// Static, so it is shared by every decoder instance; here it only guards the native
        /// Initialize call.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Samples are 16-bit, so every byte-to-time conversion divides by sampleFrequency * 2; at
        /// 16000 Hz, 32000 bytes make one second.
        /// </summary>
        private const int bytesPerSample = 2;
        private IntPtr decoderPtr;
        public long Id { get; private set; }
        public bool IsEndOfAudio { get; private set; }
        public KaldiFasterConfiguration Configuration { get; }
        public bool IsClosed { get; private set; }
        private readonly int sampleFrequency;
        private readonly TimeSpan chunkLength;
        private readonly TimeSpan timeBetweenPartials;
        private bool disposed;
        private bool disposing;
        /// <summary>
        /// Increased on the caller's thread in Advance, while ProcessedAudioBytes is increased on
        /// the worker thread; BufferedAudioBytes is the difference between the two.
        /// </summary>
        public long RecievedAudioBytes { get; private set; }
        /// <summary>
        /// Example: at 16000 Hz, 48000 received bytes give 48000 / 32000 = 1.5 seconds.
        /// </summary>
        public TimeSpan RecievedAudio => TimeSpan.FromSeconds((double)RecievedAudioBytes / (sampleFrequency * bytesPerSample));
        public long ProcessedAudioBytes { get; private set; }
        public TimeSpan ProcessedAudio => TimeSpan.FromSeconds((double)ProcessedAudioBytes / (sampleFrequency * bytesPerSample));
        /// <summary>
        /// Counts bytes that are queued or sitting in a partly filled chunk and not yet fed to the
        /// native decoder.
        /// </summary>
        public long BufferedAudioBytes => RecievedAudioBytes - ProcessedAudioBytes;
        public TimeSpan BufferedAudio => TimeSpan.FromSeconds((double)BufferedAudioBytes / (sampleFrequency * bytesPerSample));
        private Thread thread;
        private bool EnableAudioDebug = false;
        private FileStream currentUtteranceFileStream;
        /// <summary>
        /// Incremented on each endpoint; used only to name the debug audio files.
        /// </summary>
        private int UtteranceCount;

        /// <summary>
        /// The native decoder is built from the configuration's pointer under the shared lock, and
        /// a zero pointer raises an exception. The constructor starts the worker thread at once, so
        /// handlers should be attached before audio is passed to Advance.
        /// </summary>
        public static KaldiFasterDecoder Create(KaldiFasterConfiguration config, int sampleFrequency, TimeSpan chunkLength, TimeSpan timeBetweenPartials, long id) {
            var decoder = IntPtr.Zero;
            lock (lockObject) {
                decoder = NativeFasterDecoder.Initialize(config.ConfigurationPtr);
            }

            if (decoder == IntPtr.Zero) {
                throw new Exception("Failed to create the faster decoder.");
            }

            return new KaldiFasterDecoder(config, decoder, sampleFrequency, chunkLength, timeBetweenPartials, id);
        }

        /// <summary>
        /// Filled by Advance and drained in order by the worker; one queued array can be split
        /// across two chunks.
        /// </summary>
        private ConcurrentQueue<byte[]> inputAudioQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// SetEndpointDetection empties this queue before enqueueing, so normally only the newest
        /// argument list is applied.
        /// </summary>
        private ConcurrentQueue<IEnumerable<string>> NewEndPointDetections = new ConcurrentQueue<IEnumerable<string>>();

        // Methods
        private KaldiFasterDecoder(KaldiFasterConfiguration configuration, IntPtr decoderPtr, int sampleFrequency, TimeSpan chunkLength, TimeSpan timeBetweenPartials, long id) {
            this.Configuration = configuration;
            this.decoderPtr = decoderPtr;
            this.sampleFrequency = sampleFrequency;
            this.chunkLength = chunkLength;
            this.timeBetweenPartials = timeBetweenPartials;
            Id = id;
            // A background thread does not keep the process alive on its own.
            thread = new Thread(ThreadMain) {
                IsBackground = true
            };
            thread.Start();
        }

        private string AudioDebugFolder = @"C:\Users\user\Desktop\Lydfiler\audio_debug";
        /// <summary>
        /// Exceptions are logged and rethrown; an unhandled exception on a .NET thread ends the
        /// process.
        /// </summary>
        private void ThreadMain() {
            try {
                ThreadLoop();
            }
            catch (Exception ex) {
                Console.WriteLine("Decoder crashed: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Each pass applies pending endpoint settings, tops up the chunk buffer from the queue,
        /// then either feeds a full chunk, finishes the stream, or sleeps.
        /// </summary>
        private void ThreadLoop() {
            if (EnableAudioDebug) {
                currentUtteranceFileStream = new FileStream(Path.Combine(AudioDebugFolder, $"{Id}-{UtteranceCount}.pcm"), FileMode.Create);
            }

            var inputIsMono = 1;
            var bytesPerSecond = sampleFrequency * bytesPerSample * inputIsMono;
            // Kept as a position in processed bytes; with 0.5 s at 16000 Hz the first partial is
            // due after 16000 bytes.
            var nextTimeToGetPartial = (long)(timeBetweenPartials.TotalSeconds * bytesPerSecond);
            // Example: a 0.1 s chunk at 16000 Hz is 3200 bytes.
            var advanceBufferBytes = (int)(chunkLength.TotalSeconds * bytesPerSecond);
            // Rounded up to an even count so a chunk never splits a sample; 3201 becomes 3202.
            var chunkLengthBytes = advanceBufferBytes + (advanceBufferBytes % 2);
            // Remembers the array being copied and the next byte to read, so bytes left over after
            // a chunk fills are copied into the following chunk.
            var currentFedAudio = new byte[0];
            var currentFedAudioOffset = 0;
            byte[] buffer = new byte[chunkLengthBytes];
            int count = 0;
            // Byte offset in the stream where the current utterance begins; converted to seconds
            // for result timestamps. utteranceAudio keeps the bytes fed since then, so the tail
            // after an endpoint can be re-fed.
            long utteranceStart = 0;
            List<byte> utteranceAudio = new List<byte>();

            // Ends when disposing is set by Dispose, by a throwing event handler, or by end of
            // audio with nothing received; the normal end-of-audio path leaves through the break.
            while (!disposing) {
                if (!NewEndPointDetections.IsEmpty) {
                    if (NewEndPointDetections.TryDequeue(out var newConfiguration)) {
                        UpdateEndpointDetection(newConfiguration);
                    }
                }

                //Fill up the buffer
                for (; currentFedAudioOffset < currentFedAudio.Length; currentFedAudioOffset++) {
                    buffer[count] = currentFedAudio[currentFedAudioOffset];
                    count++;
                    if (count >= buffer.Length) {
                        // The break skips the loop's own increment, so the offset is moved by
                        // hand; without it the last copied byte would be copied again into the
                        // next chunk.
                        currentFedAudioOffset++;  //Make sure we start from the next byte.
                        break;
                    }
                }

                // Reached only when the previous array was fully copied, since a copy loop stops
                // early only when the chunk is full; arrays keep being dequeued until the chunk
                // fills or the queue is empty.
                while (count < buffer.Length && !inputAudioQueue.IsEmpty) {
                    if (inputAudioQueue.TryDequeue(out var audio)) {
                        currentFedAudio = audio;
                        currentFedAudioOffset = 0;
                        for (; currentFedAudioOffset < currentFedAudio.Length; currentFedAudioOffset++) {
                            buffer[count] = currentFedAudio[currentFedAudioOffset];
                            count++;
                            if (count >= buffer.Length) {
                                currentFedAudioOffset++; //Make sure we start from the next byte.
                                break;
                            }
                        }
                    }
                }

                //If we reached the end of the buffer then process it
                if (count >= buffer.Length) {
                    // The buffer is reused for the next chunk, which is why its bytes are copied
                    // into utteranceAudio right after feeding.
                    count = 0;
                    // True when the native Advance reports an endpoint.
                    var isEndpoint = AdvanceDecoder(buffer);
                    utteranceAudio.AddRange(buffer);
                    if (isEndpoint) {
                        UtteranceCount++;
                        if (EnableAudioDebug) {
                            currentUtteranceFileStream.Dispose();
                            currentUtteranceFileStream = new FileStream(Path.Combine(AudioDebugFolder, $"{Id}-{UtteranceCount}.pcm"), FileMode.Create);
                        }

                        // Example: utteranceStart of 48000 bytes at 16000 Hz gives a start time of
                        // 1.5 s.
                        var utteranceStartTime = TimeSpan.FromSeconds((double)utteranceStart / bytesPerSecond);
                        var result = GetFinal(utteranceStartTime);
                        try {
                            // A throwing handler does not kill the thread; it stops the decoder by
                            // setting disposing.
                            this.OnUtteranceRecognition?.Invoke(this, result);
                        }
                        catch (Exception ex) {
                            Console.WriteLine("A OnUtteranceRecognition event listener throw an exception, " +
                                              $"will stop the recognizer. {ex}");
                            disposing = true;
                        }

                        // The longest hypothesis length is taken as the recognized span; it is
                        // null when there are no hypotheses.
                        TimeSpan? utteranceLength = result.NBestResults != null && result.NBestResults.Count() > 0 ? (TimeSpan?)result.NBestResults.Max(n => n.Length) : null;
                        if (utteranceLength != null) {
                            // Audio beyond the recognized span is fed again so it can start the
                            // next utterance. Example at 16000 Hz: a 1.2 s span is 38400 bytes; if
                            // 40000 bytes are held, the last 1600 are re-fed and utteranceStart
                            // moves ahead by 38400. This goes straight to the native call, so
                            // ProcessedAudioBytes is not increased again and an endpoint flag from
                            // it is ignored.
                            var newStart = (int)(utteranceLength.Value.TotalSeconds * bytesPerSecond);
                            newStart += (newStart % 2);
                            if (newStart < utteranceAudio.Count) {
                                var audioToBuffer = new byte[utteranceAudio.Count - newStart];
                                utteranceAudio.CopyTo(newStart, audioToBuffer, 0, audioToBuffer.Length);
                                var floats = ToFloats(audioToBuffer);
                                NativeFasterDecoder.Advance(decoderPtr, sampleFrequency, floats, floats.Length);
                                if (EnableAudioDebug) {
                                    currentUtteranceFileStream.Write(audioToBuffer, 0, audioToBuffer.Length);
                                }

                                utteranceStart += newStart;
                                utteranceAudio.Clear();
                                utteranceAudio.AddRange(audioToBuffer);
                            }
                            else {
                                // The span covers all held audio, so the next utterance begins at
                                // the current processed position.
                                utteranceStart = ProcessedAudioBytes;
                                utteranceAudio.Clear();
                            }
                        }
                        else {
                            utteranceStart = ProcessedAudioBytes;
                            utteranceAudio.Clear();
                        }
                    }
                    else {
                        // The next due time is measured from now; with 0.5 s at 16000 Hz, a
                        // partial taken at 16000 processed bytes sets the next one at 32000.
                        if (nextTimeToGetPartial <= ProcessedAudioBytes) {
                            nextTimeToGetPartial = ProcessedAudioBytes + (long)(bytesPerSecond * timeBetweenPartials.TotalSeconds);
                            NativeFasterDecoder.GetPartial(decoderPtr, out var partialResultPtr);
                            // The native result is parsed into managed objects before it is freed.
                            var partialResult = PartialRecognitionParser.Parse(partialResultPtr);
                            Online2Nnet3Shared.FreePartialRecognition(partialResultPtr);
                            // Only the partial's own start time is set; its word times are not
                            // shifted as GetFinal does for final results.
                            partialResult.StartTime = TimeSpan.FromSeconds((double)utteranceStart / bytesPerSecond);
                            try {
                                this.OnPartialUtteranceRecognition?.Invoke(this, partialResult);
                            }
                            catch (Exception ex) {
                                Console.WriteLine("A OnPartialUtteranceRecognition event listener throw an exception, " +
                                                  $"will stop the recognizer. {ex}");
                                disposing = true;
                            }
                        }
                    }

                    // Go straight to the next pass without sleeping so a backlog drains quickly.
                    continue;
                }
                else if (IsEndOfAudio && inputAudioQueue.IsEmpty && RecievedAudioBytes > 0) {
                    // The partly filled chunk is fed with its real length only.
                    if (count > 0) {
                        AdvanceDecoder(buffer, count);
                        count = 0;
                    }

                    // A tail of zero samples (silence) is fed so the decoder can finish the last
                    // word; at 16000 Hz this is 8000 bytes.
                    var advanceChunk = 0.25f; //250 ms
                    var tailBufferSize = (int)(bytesPerSecond * advanceChunk);
                    tailBufferSize += (tailBufferSize % 2);
                    // Captured before the silent tail so RemoveExtraSilenceTimes can clip times
                    // that fall into that tail.
                    var startTime = ProcessedAudio;
                    AdvanceDecoder(new byte[tailBufferSize]);
                    NativeFasterDecoder.EndOfAudio(decoderPtr);
                    var result = GetFinal(TimeSpan.FromSeconds((double)utteranceStart / bytesPerSecond));
                    RemoveExtraSilenceTimes(result, startTime);

                    try {
                        this.OnUtteranceRecognition?.Invoke(this, result);
                    }
                    catch (Exception ex) {
                        Console.WriteLine("A OnUtteranceRecognition event listener throw an exception, " +
                                          $"will stop the recognizer. {ex}");
                        disposing = true;
                    }

                    // Leaves the loop for cleanup without sleeping.
                    break;
                }
                else if (IsEndOfAudio && inputAudioQueue.IsEmpty && RecievedAudioBytes == 0) {
                    // No audio was ever received, so the loop stops without producing a result.
                    disposing = true;
                }
                else {
                    // Idle wait while no full chunk is available and the stream is not finished.
                    Thread.Sleep(50);
                }
            }

            // Cleanup runs on the worker thread: the native decoder is freed, IsClosed is set,
            // then OnClosed is raised; a throwing handler here only sets a flag, since the loop is
            // already over.
            if (EnableAudioDebug) {
                currentUtteranceFileStream.Dispose();
            }

            NativeFasterDecoder.Free(decoderPtr);

            IsClosed = true;
            try {
                this.OnClosed?.Invoke(this, this);
            }
            catch (Exception ex) {
                Console.WriteLine("A OnClosed event listener throw an exception, " +
                                  $"will stop the recognizer. {ex}");
                disposing = true;
            }
        }

        /// <summary>
        /// Clamps times so that nothing extends past realAudioLength. Example: with 3.0 s of real
        /// audio, a word at 2.9 s lasting 0.3 s is cut to 0.1 s. Word and phone start times are
        /// already absolute, while a hypothesis Length is measured from the result's StartTime.
        /// </summary>
        private void RemoveExtraSilenceTimes(UtteranceRecognition result, TimeSpan realAudioLength) {
            if (result.StartTime >= realAudioLength) {
                result.StartTime = realAudioLength;
            }

            if (result.NBestResults == null) {
                return;
            }

            foreach (var nBestResult in result.NBestResults) {
                if (result.StartTime + nBestResult.Length > realAudioLength) {
                    nBestResult.Length = realAudioLength - result.StartTime;
                }

                if (nBestResult.Words != null) {
                    foreach (var nBestResultWord in nBestResult.Words) {
                        if (nBestResultWord.StartTime > realAudioLength) {
                            nBestResultWord.StartTime = realAudioLength;
                        }

                        if (nBestResultWord.StartTime + nBestResultWord.Length > realAudioLength) {
                            nBestResultWord.Length = realAudioLength - nBestResultWord.StartTime;
                        }
                    }
                }

                if (nBestResult.Phones != null) {
                    foreach (var nBestResultPhone in nBestResult.Phones) {
                        if (nBestResultPhone.StartTime > realAudioLength) {
                            nBestResultPhone.StartTime = realAudioLength;
                        }

                        if (nBestResultPhone.StartTime + nBestResultPhone.Length > realAudioLength) {
                            nBestResultPhone.Length = realAudioLength - nBestResultPhone.StartTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The native result is parsed and then freed, in that order, and its times are shifted by
        /// the utterance start.
        /// </summary>
        private UtteranceRecognition GetFinal(TimeSpan utteranceStartTime) {
            NativeFasterDecoder.GetFinal(decoderPtr, out var resultPtr);
            var result = RecognitionResultParser.Parse(resultPtr);
            Online2Nnet3Shared.FreeRecognitionResult(resultPtr);
            AddToStartTime(result, utteranceStartTime);
            return result;
        }

        /// <summary>
        /// Shifts the result start and every word and phone start; hypothesis lengths stay as they
        /// are.
        /// </summary>
        private void AddToStartTime(UtteranceRecognition result, TimeSpan startTime) {
            result.StartTime += startTime;
            if (result.NBestResults == null) {
                return;
            }

            foreach (var nBestResult in result.NBestResults) {
                if (nBestResult.Words != null) {
                    foreach (var nBestResultWord in nBestResult.Words) {
                        nBestResultWord.StartTime += startTime;
                    }
                }

                if (nBestResult.Phones != null) {
                    foreach (var nBestResultPhone in nBestResult.Phones) {
                        nBestResultPhone.StartTime += startTime;
                    }
                }
            }
        }

        /// <summary>
        /// A length of -1 means the whole array, which lets the final partly filled chunk pass only
        /// its filled bytes. Returns true when the native call returns 1.
        /// </summary>
        private bool AdvanceDecoder(byte[] bytes, int length = -1) {
            if (length == -1) {
                length = bytes.Length;
            }

            var floats = ToFloats(bytes, length);
            var result = NativeFasterDecoder.Advance(decoderPtr, sampleFrequency, floats, floats.Length);
            if (EnableAudioDebug) {
                currentUtteranceFileStream.Write(bytes, 0, length);
            }

            ProcessedAudioBytes += length;
            return result == 1;
        }

        /// <summary>
        /// Builds an argument array with "FasterDecoder" at index 0, as the configuration does, and
        /// frees every native string after the call; null is ignored.
        /// </summary>
        private void UpdateEndpointDetection(IEnumerable<string> configurations) {
            if (configurations == null) {
                return;
            }

            var args = new IntPtr[configurations.Count() + 1];
            args[0] = MarshalUtility.NativeUtf8FromString("FasterDecoder");
            for (var i = 0; i < configurations.Count(); i++) {
                args[i + 1] = MarshalUtility.NativeUtf8FromString(configurations.ElementAt(i));
            }

            NativeFasterDecoder.SetEndpointDetection(decoderPtr, args.Length, args);
            foreach (var config in args) {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(config);
            }
        }

        /// <summary>
        /// Each pair of bytes becomes one float holding the raw sample value in -32768..32767, not
        /// scaled; an odd trailing byte is dropped, so 5 bytes give 2 floats.
        /// </summary>
        private float[] ToFloats(byte[] bytes, int length = -1) {
            if (length == -1) {
                length = bytes.Length;
            }

            var floatArray = new float[length / 2];
            for (var i = 0; i + 1 < length; i += 2) {
                floatArray[i / 2] = GetShortFromLittleEndianBytes(bytes, i);
            }

            return floatArray;
        }

        private short GetShortFromLittleEndianBytes(byte[] data, int startIndex) {
            // Low byte first: bytes 0x34, 0x12 give 0x1234 = 4660, and 0xFF, 0xFF give -1 after
            // the cast.
            return (short)(data[startIndex] | (data[startIndex + 1] << 8));
        }

        /// <summary>
        /// Only counts and queues the bytes; the worker feeds them later. The array itself is
        /// queued, so changing it after the call changes what the worker reads.
        /// </summary>
        public void Advance(byte[] audioBytes) {
            if (disposed || disposing) {
                throw new ObjectDisposedException("The decoder have been disposed.");
            }

            if (this.IsEndOfAudio) {
                throw new Exception("EndOfAudio have been called on the Decoder, it can then not accept any more audio.");
            }

            RecievedAudioBytes += audioBytes.Length;
            inputAudioQueue.Enqueue(audioBytes);
        }

        /// <summary>
        /// Adds the original "endpoint." settings that the caller did not override, which changes
        /// the caller's dictionary, then replaces any pending update with this one.
        /// </summary>
        public void SetEndpointDetection(Dictionary<object, object> configurations) {
            if (disposed || disposing) {
                throw new ObjectDisposedException("The decoder have been disposed.");
            }

            //Add the parameters that were there from the beginning.
            foreach (var config in this.Configuration.Configurations) {
                if (config.Key is string configKey) {
                    if (configKey.StartsWith("endpoint.") && !configurations.ContainsKey(config.Key)) {
                        configurations.Add(config.Key, config.Value);
                    }
                }
            }

            //Clear old settings
            while (!NewEndPointDetections.IsEmpty) {
                NewEndPointDetections.TryDequeue(out _);
            }

            NewEndPointDetections.Enqueue(MarshalUtility.ConvertToCommandLineArgs(configurations));
        }

        /// <summary>
        /// Only sets the flag; the worker flushes, emits the last result and closes later, which
        /// IsClosed and OnClosed report.
        /// </summary>
        public void EndOfAudio() {
            if (disposed || disposing) {
                throw new ObjectDisposedException("The decoder have been disposed.");
            }

            IsEndOfAudio = true;
        }

        /// <summary>
        /// All three events are raised on the worker thread.
        /// </summary>
        public event EventHandler<PartialUtteranceRecognition> OnPartialUtteranceRecognition;
        public event EventHandler<UtteranceRecognition> OnUtteranceRecognition;
        public event EventHandler<KaldiFasterDecoder> OnClosed;

        public void Dispose() {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path stops the worker: it sets the flag and waits for the thread, so
        /// once this returns the native decoder has been freed.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource.
            if (disposed) {
                return;
            }

            // If disposing equals true, dispose all managed  
            // and unmanaged resources.
            if (disposing) {
                this.disposing = true;
                this.thread.Join();
            }

            // Indicate that the instance has been disposed.
            disposed = true;
        }
    }
}
