/*
 * Reads a WAV or MP3 file, chosen by extension, on demand. Read hands out the next chunk as 16-bit
 * mono, and raises OnEndOfFile once the data is used up. ReadAllAudio returns the whole stream in
 * its original format. PlaySound plays a time range through the default output.
 * CurrentTimeInAudioFile reports how far Read has progressed.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Threading;

namespace Mibevex.AudioIn
{
    public class WavFileInput : IDisposable
    {
        public event EventHandler OnEndOfFile;

        WaveStream readerStream;
        Mutex StreamBufferMutex;
        byte[] buffer;
        long bytesReadFromStream = 0;
        string file;

        public WavFileInput(string file)
        {
            this.file = file;
            StreamBufferMutex = new Mutex();

            if (Path.GetExtension(file).ToLower() == ".mp3")
            {
                readerStream = new Mp3FileReader(file);
            }
            else
            {
                readerStream = new WaveFileReader(file);
            }
            bytesReadFromStream = 0;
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

        public byte[] ReadAllAudio()
        {
            // Reads from the stream's current position and does not update the counter that Read
            // and CurrentTimeInAudioFile use.
            byte[] buffer = new byte[readerStream.Length];
            readerStream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        public byte[] Read(int bytes)
        {
            // Serialises the stream read and counter update between callers. Format conversion
            // runs after release, on a local array.
            StreamBufferMutex.WaitOne();
            int bytesRead = 0;

            buffer = new byte[bytes];
            
            // Remaining bytes come from the counter, not the stream position. With Length 10000,
            // 9000 bytes consumed and 4096 requested, a 1000-byte buffer is returned.
            long remainingBytes = readerStream.Length - bytesReadFromStream;

            if (remainingBytes >= bytes)
            {
                bytesRead = readerStream.Read(buffer, 0, bytes);
                bytesReadFromStream += bytesRead;
            }
            else if (remainingBytes <= bytes && remainingBytes != 0)
            {
                buffer = new byte[remainingBytes];
                bytesRead = readerStream.Read(buffer, 0, (int)remainingBytes);
                for (int i = (int)remainingBytes; i < buffer.Length; i++)
                {
                    buffer[i] = 0;
                }
                bytesReadFromStream += remainingBytes;
            }
            else
            {
                // Every call after the data is used up returns an empty array and raises
                // OnEndOfFile again.
                buffer = new byte[0];
                if (OnEndOfFile != null)
                {
                    OnEndOfFile(this, null);
                }
            }
            byte[] result = buffer;
            StreamBufferMutex.ReleaseMutex();
            
            if (readerStream.WaveFormat.BitsPerSample == 32)
            {
                result = AudioUtil.BitsPerSample32To16(result);
            }
            if (readerStream.WaveFormat.Channels == 2)
            {
                result = AudioUtil.StereoToMono(result);
            }
            return result;
        }

        public void PlaySound(float startTime, float endTime)
        {
            long savedPosition = readerStream.Position;
            // Times are in milliseconds. The position is saved and restored so Read continues
            // where it left off.
            readerStream.Position = CalculateNumberOfBytes(startTime);

            int numberOfBytes = CalculateNumberOfBytes(endTime - startTime);

            byte[] buffer = new byte[readerStream.WaveFormat.BitsPerSample / 8];
            MemoryStream snippetStream = new MemoryStream();

            // Copies one sample's worth of bytes per pass, for example 2 bytes for 16-bit audio.
            for (int i = 0; i < (numberOfBytes / buffer.Length); i++)
            {
                int bytesRead = readerStream.Read(buffer, 0, buffer.Length);
                snippetStream.Write(buffer, 0, bytesRead);
            }
            snippetStream.Position = 0;
            readerStream.Position = savedPosition;

            IWavePlayer player = new WaveOut();
            player.Init(new RawSourceWaveStream(snippetStream, readerStream.WaveFormat));
            player.Play();

            // Releases the output device once playback ends.
            player.PlaybackStopped += (object sender, StoppedEventArgs arg) =>
                {
                    player.Stop();
                    player.Dispose();
                    player = null;
                };
        }

        private int CalculateNumberOfBytes(float timeMs)
        {
            // For 44100 Hz 16-bit stereo (176400 B/s, BlockAlign 4), 1000.01 ms gives 176401
            // bytes, rounded down to 176400 to land on a frame. The result is clamped to between 0
            // and the stream length.
            int bytePos = (int)(readerStream.WaveFormat.AverageBytesPerSecond * timeMs / 1000.0);
            long missing = bytePos % readerStream.WaveFormat.BlockAlign;
            return Math.Max(0, (int)Math.Min(readerStream.Length, bytePos - missing));
        }

        public int CurrentTimeInAudioFile()
        {
            if (readerStream == null)
            {
                return 0;
            }
            double millisecondsPerByte = readerStream.WaveFormat.AverageBytesPerSecond / 1000.0;
            // The value is bytes per millisecond, so the consumed byte count converts directly to
            // milliseconds.
            return (int)(bytesReadFromStream / millisecondsPerByte);
        }

        public void Dispose()
        {
            readerStream.Dispose();
            // After this, CurrentTimeInAudioFile returns 0 because the reader is null.
            readerStream = null;
            StreamBufferMutex = null;
            buffer = null;
            bytesReadFromStream = 0;
        }
    }
}
