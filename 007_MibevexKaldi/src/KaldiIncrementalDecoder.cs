/*
 * Runs streaming recognition on a dedicated thread over a native incremental decoder. Callers
 * queue raw 16-bit little-endian audio with Advance and signal the end with EndOfAudio. The worker
 * thread, started by the constructor, packs queued arrays into fixed-size chunks, converts each
 * chunk to floats and feeds it to the native decoder. It asks for a final result when an endpoint
 * is reported, or for a partial when enough audio has passed. After the end of audio, or once
 * Dispose sets the disposing flag, the thread frees the native decoder and raises OnEnded; Dispose
 * waits for it.
 */
using Mibevex.Kaldi.Native;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Mibevex.Kaldi
{
    public class KaldiIncrementalDecoder : IDisposable
    {
        /// <summary>
        /// Samples are 16-bit, so every sample takes two bytes of input.
        /// </summary>
        private const int bytesPerSample = sizeof(short);

        private readonly KaldiAcousticModel acousticModel;
        private readonly KaldiLanguageModel languageModel;
        private readonly IntPtr decoderPtr;
        private readonly int sampleFrequency;
        private readonly TimeSpan chunkLength;
        private readonly TimeSpan timeBetweenPartials;

        private bool disposed = false;
        private bool disposing = false;
        private bool endOfAudio = false;
        private readonly Thread thread;

        /// <summary>
        /// Filled by callers through Advance and drained only by the worker thread.
        /// </summary>
        private ConcurrentQueue<byte[]> audioQueue = new ConcurrentQueue<byte[]>();

        /// <summary>
        /// Counts queued arrays, whatever their length, not individual bytes.
        /// </summary>
        public int BufferedAudioBytes => audioQueue.Count;

        /// <summary>
        /// All three events are raised on the worker thread with EventArgs.Empty as arguments.
        /// </summary>
        public event EventHandler OnPartial;
        public event EventHandler OnFinal;
        public event EventHandler OnEnded;
        
        public static KaldiIncrementalDecoder Create(KaldiAcousticModel acousticModel,
                                                     KaldiLanguageModel languageModel,
                                                     int sampleFrequency,
                                                     TimeSpan chunkLength,
                                                     TimeSpan timeBetweenPartials,
                                                     IEnumerable<string> configurations)
        {
            // A fixed first entry comes before the caller's configuration strings. The count
            // passed is the length of the whole array, so the native side receives an
            // argc/argv-shaped list.
            var configs = new List<IntPtr>() { MarshalUtility.NativeUtf8FromString("IncrementalDecoder") };
            foreach (var config in configurations)
            {
                configs.Add(MarshalUtility.NativeUtf8FromString(config));
            }
            var native_configs = configs.ToArray();
            var ptr = NativeIncrementalDecoder.Initialize(acousticModel.AcousticModelPtr, languageModel.LanguageModelPtr, native_configs.Length, native_configs);
            // A zero pointer means native initialisation failed; the worker thread is started only
            // once a valid pointer exists.
            if (ptr == IntPtr.Zero)
            {
                throw new Exception("Failed to create the incremental decoder.");
            }
            return new KaldiIncrementalDecoder(ptr, sampleFrequency, chunkLength, timeBetweenPartials, acousticModel, languageModel);
        }

        private KaldiIncrementalDecoder(IntPtr decoderPtr,
                                        int sampleFrequency,
                                        TimeSpan chunkLength,
                                        TimeSpan timeBetweenPartials,
                                        KaldiAcousticModel acousticModel,
                                        KaldiLanguageModel languageModel)
        {
            this.acousticModel = acousticModel;
            this.languageModel = languageModel;
            this.decoderPtr = decoderPtr;
            this.sampleFrequency = sampleFrequency;
            this.chunkLength = chunkLength;
            this.timeBetweenPartials = timeBetweenPartials;

            // The thread starts at once and polls the queue until EndOfAudio or Dispose. An
            // exception is printed to the console and then rethrown.
            thread = new Thread(() =>
            {
                try
                {
                    ThreadMain();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Decoder crashed: " + e.ToString());
                    throw;
                }
            });
            thread.Start();
        }

        private void ThreadMain()
        {
            // Bytes/sec = (bytes/sample) * (samples/sec)
            long overallLength = 0;
            // At 16000 Hz with a 250 ms chunk, bytesPerSecond is 32000 and chunkLengthBytes is
            // 8000, giving 4000 samples per native Advance.
            var bytesPerSecond = bytesPerSample * sampleFrequency;
            var timeBetweenPartialsInBytes = (long)(timeBetweenPartials.TotalSeconds * bytesPerSecond);
            var chunkLengthBytes = (int)(chunkLength.TotalSeconds * bytesPerSecond);
            var chunkBuffer = new byte[chunkLengthBytes];

            // i is the read position in the current input array and j is the fill level of
            // chunkBuffer. Both survive across loop passes, so an array larger than the space left
            // in a chunk is finished on later passes.
            var bytes = new byte[] { };
            int i = 0;
            int j = 0;

            while (!disposing)
            {
                // Copy what is left of the current audio block to the chunk buffer
                for (; i < bytes.Length && j < chunkBuffer.Length; i++)
                {
                    chunkBuffer[j] = bytes[i];
                    j++;
                }

                // Copy queued audio to the chunk buffer until it is full
                while (j < chunkBuffer.Length && !audioQueue.IsEmpty && audioQueue.TryDequeue(out var queuedBytes))
                {
                    // Stops when the chunk is full or the queue is empty. The array that filled
                    // the chunk stays in bytes, with i marking where to resume.
                    bytes = queuedBytes;
                    for (i = 0; i < bytes.Length && j < chunkBuffer.Length; i++)
                    {
                        chunkBuffer[j] = bytes[i];
                        j++;
                    }
                }

                // While streaming, only a full chunk goes to the native decoder. A partly filled
                // chunk waits for more audio unless the end of audio has been reached.
                if (j >= chunkBuffer.Length)
                {
                    j = 0;
                    var floats = ToFloats(chunkBuffer);
                    var endpointDetected = NativeIncrementalDecoder.Advance(decoderPtr, sampleFrequency, floats, floats.Length);
                    overallLength += floats.Length;

                    // An endpoint produces a final result and skips the partial check for this
                    // chunk; decoding then continues with the next chunk.
                    if (endpointDetected == 1)
                    {
                        Console.WriteLine("---------------------");
                        NativeIncrementalDecoder.GetFinal(decoderPtr);
                        Console.WriteLine("---------------------");
                        OnFinal?.Invoke(this, EventArgs.Empty);
                    }
                    else if (timeBetweenPartialsInBytes <= overallLength)
                    {
                        // The next partial falls due one partial interval beyond the running
                        // total: with 250 ms at 16000 Hz, the threshold moves 8000 past
                        // overallLength.
                        timeBetweenPartialsInBytes = overallLength + (long)(bytesPerSecond * timeBetweenPartials.TotalSeconds);
                        NativeIncrementalDecoder.GetPartial(decoderPtr);
                        OnPartial?.Invoke(this, EventArgs.Empty);
                    }
                }
                else if (endOfAudio && audioQueue.IsEmpty)
                {
                    // Leftover bytes are rounded down to whole samples: with j at 4001, 4000 bytes
                    // become 2000 floats and the odd byte is dropped.
                    if (j > 0)
                    {
                        // Advance with whatever audio data is left available.
                        var floats = ToFloats(chunkBuffer, j - j % bytesPerSample);
                        j = 0;
                        NativeIncrementalDecoder.Advance(decoderPtr, sampleFrequency, floats, floats.Length);
                    }
                    // The native decoder is told the audio has ended before the last GetFinal; the
                    // break that follows ends the loop.
                    NativeIncrementalDecoder.EndOfAudio(decoderPtr);
                    Console.WriteLine("---------------------");
                    NativeIncrementalDecoder.GetFinal(decoderPtr);
                    Console.WriteLine("---------------------");
                    OnFinal?.Invoke(this, EventArgs.Empty);
                    break;
                }
                else
                {
                    // Polling every 100 ms means newly queued audio can wait up to that long
                    // before the worker consumes it.
                    Thread.Sleep(100);
                }
            }
            // Reached both after the end of audio and when disposing stops the loop. Audio still
            // queued or partly chunked at that point is not decoded.
            NativeIncrementalDecoder.Free(decoderPtr);
            OnEnded?.Invoke(this, EventArgs.Empty);
        }

        public void Advance(byte[] audioBytes)
        {
            if (disposed || disposing)
            {
                throw new ObjectDisposedException("The decoder have been disposed.");
            }

            if (endOfAudio)
            {
                throw new Exception("EndOfAudio have been called on the Decoder, it can then not accept any more audio.");
            }

            // The array is stored by reference, not copied, so changes made to it after this call
            // reach the worker.
            audioQueue.Enqueue(audioBytes);
        }

        public void EndOfAudio()
        {
            if (disposed || disposing)
            {
                throw new ObjectDisposedException("The decoder have been disposed.");
            }

            // Only raises the flag. The worker then drains the queue, flushes the remainder and
            // ends, and Advance refuses further audio.
            endOfAudio = true;
        }

        /// <summary>
        /// length lets the final flush convert only the filled part of chunkBuffer, and -1 means
        /// the whole array. Values are raw amplitudes, not scaled: bytes 0x34 0x12 give 4660.
        /// </summary>
        private float[] ToFloats(byte[] bytes, int length = -1)
        {
            if (length == -1)
            {
                length = bytes.Length;
            }

            // Kaldi uses 16 bit audio
            var floats = new float[length / bytesPerSample];
            for (int i = 0; i + bytesPerSample <= length; i += bytesPerSample)
            {
                floats[i / bytesPerSample] = GetShortFromLittleEndianBytes(bytes, i);
            }
            return floats;
        }

        private short GetShortFromLittleEndianBytes(byte[] data, int startIndex)
        {
            // The low byte comes first, and the cast to short makes 0xFF 0xFF read as -1.
            return (short)(data[startIndex] | (data[startIndex + 1] << 8));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Join blocks until the worker has left its loop, freed the native decoder and raised
        /// OnEnded. With disposing false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.disposing = true;
                thread.Join();
            }
            disposed = true;
        }
    }
}
