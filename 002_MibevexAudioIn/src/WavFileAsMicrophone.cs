/*
 * Presents a WAV file as an IMicrophone. StartRecording runs a thread that reads the file in
 * blocks of 1024 frames and feeds each block through the path that captured audio takes. Each
 * block is optionally appended to a raw PCM file, then raised unchanged as raw audio. It is then
 * reduced to 16-bit mono, passed through silence detection when enabled, and raised as filtered
 * audio. After the end of file, the thread sends zeroed blocks every 100 ms until StopRecording or
 * Dispose. Dispose stops the thread, turns the saved PCM into a WAV file and releases the reader.
 */
using Mibevex.AudioIn.Settings;
using NAudio.Wave;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Mibevex.AudioIn.Silence_Detection;

namespace Mibevex.AudioIn
{
    public class WavFileAsMicrophone : IDisposable, IMicrophone
    {
        private WaveStream readerStream;
        /// <summary>
        /// Counts every byte delivered, including zero padding after the end of file.
        /// GetMillisecondsRecorded uses this count.
        /// </summary>
        private long totalBytesRecorded = 0;

        private Thread recorderThread;
        /// <summary>
        /// Set by StopRecording or DoDispose on another thread. Checked by the recorder loop on
        /// each pass.
        /// </summary>
        private bool stopRecording = false;
        private bool isFileFinished = false;

        private SilenceDetectionFilter silenceDetectionFilter;

        private MicrophoneSettings settings;
        private Stream saveAudioStream;
        private string savedPcmAudioFile;
        private string savedWavAudioFile;

        public event EventHandler OnAudioInputStopped;
        public event EventHandler OnEndOfFile;
        public event EventHandler<byte[]> OnFilteredAudioAvailable;
        public event EventHandler<byte[]> OnRawAudioAvailable;
        
        public SilenceDetectionFilter SilenceDetection { get { return silenceDetectionFilter; } }

        public WavFileAsMicrophone(MicrophoneSettings settings, string wavFile) : this(settings, new WaveFileReader(wavFile))
        {
        }

        public WavFileAsMicrophone(MicrophoneSettings settings, WaveFileReader wavFile)
        {
            this.settings = settings;

            readerStream = wavFile;

            // With SaveAudioFile set to "take1.wav", raw bytes go to "take1.wav.pcm" during
            // recording and become "take1.wav" on dispose. Otherwise a timestamped name under
            // SaveAudioPath is used for both files.
            if (this.settings.SaveAllAudio)
            {
                string filePath = "";
                if (this.settings.SaveAudioFile != null)
                {
                    filePath = this.settings.SaveAudioFile;
                    savedPcmAudioFile = filePath + ".pcm";
                    savedWavAudioFile = filePath;
                }
                else
                {
                    filePath = Path.Combine(settings.SaveAudioPath, "Stored Audio " + DateTime.Now.ToString("yyyy MM dd - HH mm ss fff"));
                    savedPcmAudioFile = filePath + ".pcm";
                    savedWavAudioFile = filePath + ".wav";
                }

                saveAudioStream = new FileStream(savedPcmAudioFile, FileMode.Create);
            }

            // The field is always null here, so a filter is created with the file's sample rate
            // and the settings' trailing silence and threshold.
            if (silenceDetectionFilter == null)
            {
                silenceDetectionFilter = new SilenceDetectionFilter(readerStream.WaveFormat.SampleRate, settings.TrailingSilence, settings.SilenceThreashold);
            }
        }

        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            if (OnAudioInputStopped != null)
            {
                OnAudioInputStopped(this, new EventArgs());
            }
        }

        private void OnDataAvailable(object sender, WaveInEventArgs e)
        {
            // Only audio from the file is saved. The zero blocks sent after the end are skipped
            // because isFileFinished is already true when they arrive.
            if (saveAudioStream != null && !isFileFinished)
            {
                saveAudioStream.Write(e.Buffer, 0, e.BytesRecorded);
            }

            // Copying keeps listeners apart from the read buffer, which SimulateRecording reuses
            // for the next block.
            byte[] returningBuffer = new byte[e.BytesRecorded];
            for (int i = 0; i < e.BytesRecorded; i++)
            {
                returningBuffer[i] = e.Buffer[i];
            }
            totalBytesRecorded += e.BytesRecorded;

            if (OnRawAudioAvailable != null)
            {
                OnRawAudioAvailable(this, returningBuffer);
            }


            // Start doing filtering and raw input
            if (readerStream.WaveFormat.BitsPerSample == 32)
            {
                // Raw listeners have already received the file's own format. From here on, the
                // data is normalised to 16-bit before stereo is folded to mono.
                returningBuffer = AudioUtil.BitsPerSample32To16(returningBuffer);
            }
            if (readerStream.WaveFormat.Channels == 2)
            {
                returningBuffer = AudioUtil.StereoToMono(returningBuffer);
            }

            // Aply silence detection
            if (settings.EnableSilenceDetection)
            {
                // The filter may return a buffer that differs from its input.
                returningBuffer = silenceDetectionFilter.FilterAudio(returningBuffer);
            }

            if (OnFilteredAudioAvailable != null)
            {
                OnFilteredAudioAvailable(this, returningBuffer);
            }
            
            if (e.BytesRecorded == 0)
            {
                OnRecordingStopped(this, null);
            }
        }

        public int GetSampleRate()
        {
            return readerStream.WaveFormat.SampleRate;
        }

        public int GetBitsPerSample()
        {
            return readerStream.WaveFormat.BitsPerSample;
        }

        public int GetChannels()
        {
            return readerStream.WaveFormat.Channels;
        }

        public void StartRecording()
        {
            recorderThread = new Thread(SimulateRecording);
            recorderThread.Start();
        }

        private void SimulateRecording()
        {
            isFileFinished = false;

            // Holds 1024 frames. For example, 16-bit stereo has a BlockAlign of 4, giving 4096
            // bytes per block.
            byte[] buffer = new byte[readerStream.BlockAlign * 1024];
            int bytesRead = 0;
            while (!stopRecording)
            {
                if (!isFileFinished)
                {
                    bytesRead = readerStream.Read(buffer, 0, buffer.Length);
                }

                // This is raised only once. After it, reads stop and bytesRead stays at the full
                // buffer length.
                if (bytesRead == 0)
                {
                    // No more of file
                    if (OnEndOfFile != null)
                    {
                        OnEndOfFile(this, EventArgs.Empty);
                    }
                }
                if (isFileFinished || bytesRead == 0)
                {
                    // End of file/file stream
                    isFileFinished = true;
                    
                    // Zeroed blocks keep listeners receiving data after the end of file.
                    for(int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0;
                    }
                    bytesRead = buffer.Length;
                    // Only the padding phase is paced. Blocks read from the file are sent as fast
                    // as the loop runs.
                    Thread.Sleep(100);
                }
                
                OnDataAvailable(this, new WaveInEventArgs(buffer, bytesRead));
            }
        }

        public void StopRecording()
        {
            stopRecording = true;
        }

        public bool IsInSilence()
        {
            if (silenceDetectionFilter == null)
            {
                return true;
            }
            return silenceDetectionFilter.IsInSilence();
        }

        public int GetMillisecondsRecorded()
        {
            // The value is bytes per millisecond. For example, 16 kHz 16-bit mono gives 32000 B/s,
            // or 32 per ms, so 64000 bytes report 2000 ms.
            double millisecondsPerByte = readerStream.WaveFormat.AverageBytesPerSecond / 1000.0;
            return (int)(totalBytesRecorded / millisecondsPerByte);
        }

        public void SaveToWavFile(string file)
        {
            // The saved bytes are the unconverted input, so they are rewound and wrapped with the
            // reader's original format. They are then written out as a WAV file, and the temporary
            // PCM file is deleted.
            WaveStream reader = new RawSourceWaveStream(saveAudioStream, readerStream.WaveFormat);
            reader.Position = 0;

            WaveFileWriter.CreateWaveFile(file, reader);
            saveAudioStream.Dispose();
            saveAudioStream = null;

            File.Delete(savedPcmAudioFile);
        }

        public void Dispose()
        {
            // If called from the recorder thread, for example inside an event handler, DoDispose
            // would Join its own thread. It is run on a task instead.
            if (Thread.CurrentThread == recorderThread)
            {
                Task.Run(() => { DoDispose(); });
            }
            else
            {
                DoDispose();
            }
        }

        private void DoDispose()
        {
            // Make sure recorderThread is stopped
            stopRecording = true;
            // Waits for the loop to end so nothing writes to saveAudioStream while it is converted
            // and closed.
            recorderThread?.Join();
            if (saveAudioStream != null)
            {
                SaveToWavFile(savedWavAudioFile);
            }
            readerStream?.Dispose();
            readerStream = null;
        }
    }
}
