using Mibevex.AudioIn.Settings;
using Mibevex.AudioIn.Silence_Detection;
using NAudio.Wave;
using System;
using System.IO;
using System.Threading;

namespace Mibevex.AudioIn
{
  /// <summary>
  /// Feeds an MP3 file as 16 kHz 16-bit mono PCM in fixed-size reads. It decodes in chunks of up to
  /// maxDataToLoad bytes.
  /// </summary>
  public class PartiallyMp3FileInput : IDisposable
  {
    private Mutex StreamBufferMutex;
    private MibevexMp3ToWav mp3ToWav;
    private Stream currentStream;
    private WaveFormat outFormat;
    private Stream inputStream;
    private byte[] buffer;

    public event EventHandler OnEndOfFile;
    public SilenceDetectionFilter SilenceDetectionFilter { get; private set; }

    private long bytesReadFromStream;
    private long totalBytesReadFromStream;

    private const int wantedBitsPerSample = 16;
    private const int maxDataToLoad = 1024 * 1024 * 100; // 100 MB

    private string file;
    private MicrophoneSettings settings;

    public PartiallyMp3FileInput(string file, MicrophoneSettings settings)
    {
      outFormat = new WaveFormat(16000, wantedBitsPerSample, 1);
      inputStream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      mp3ToWav = new MibevexMp3ToWav(inputStream, outFormat);
      this.file = file;
      this.settings = settings;
      StreamBufferMutex = new Mutex();
      bytesReadFromStream = 0;
      totalBytesReadFromStream = 0;
      SilenceDetectionFilter = new SilenceDetectionFilter(outFormat.SampleRate, settings.TrailingSilence, settings.SilenceThreashold);
    }

    public int GetSampleRate()
    {
      return outFormat.SampleRate;
    }

    public double GetTotalTime()
    {
      return mp3ToWav.CalculateTotalTime();
    }

    /// <summary>
    /// Returns up to `bytes` bytes; the last bytes of a chunk may come back shorter. When a chunk
    /// is used up, one call returns a zero-filled buffer while the next chunk is decoded. An empty
    /// next chunk raises OnEndOfFile, and that empty chunk then makes later calls return silence.
    /// </summary>
    public byte[] Read(int bytes)
    {
      StreamBufferMutex.WaitOne();
      if (currentStream == null)
        currentStream = mp3ToWav.ConvertToPcm(outFormat, maxDataToLoad);
      buffer = new byte[bytes];
      // If there is at least bytes left to be read in the current stream
      if (currentStream.Length - bytesReadFromStream >= bytes)
      {
        int bytesRead = currentStream.Read(buffer, 0, bytes);
        bytesReadFromStream += bytesRead;
        totalBytesReadFromStream += bytesRead;
      }
      // If there are less than bytes left to be read in the current stream,
      // but more than 0, store the remaining bytes in the buffer
      else if (currentStream.Length - bytesReadFromStream <= bytes && currentStream.Length - bytesReadFromStream > 0)
      {
        buffer = new byte[currentStream.Length - bytesReadFromStream];
        int bytesRead = currentStream.Read(buffer, 0, (int)(currentStream.Length - bytesReadFromStream));
        for (int i = (int)(currentStream.Length - bytesReadFromStream); i < buffer.Length; i++)
          buffer[i] = 0;
        bytesReadFromStream += bytesRead;
        totalBytesReadFromStream += bytesRead;
      }
      // If there are 0 bytes left to be read in the stream and the current stream
      // is empty, fill the buffer with 0's (silence) 
      else if (currentStream.Length - bytesReadFromStream <= 0 && currentStream.Length == 0)
      {
        for (int i = 0; i < buffer.Length; i++)
          buffer[i] = 0;
      }
      // If there are 0 bytes left to be read and the current stream is not empty, convert
      // new part of the sound file to be read
      else
      {
        currentStream = mp3ToWav.ConvertToPcm(outFormat, maxDataToLoad);
        if (currentStream.Length == 0)
        {
          // This is where the end of the sound file is detected.
          if (OnEndOfFile != null)
          {
            OnEndOfFile(this, null);
          }
        }
        else
        {
          bytesReadFromStream = 0;
        }
      }
      StreamBufferMutex.ReleaseMutex();
      // outFormat is fixed at 16-bit mono, so these branches never run here.
      if (outFormat.BitsPerSample == 32)
      {
        buffer = AudioUtil.BitsPerSample32To16(buffer);
      }
      if (outFormat.Channels == 2)
      {
        buffer = AudioUtil.StereoToMono(buffer);
      }
      if (settings.EnableSilenceDetection == true)
      {
        buffer = SilenceDetectionFilter.FilterAudio(buffer);
      }
      return buffer;
    }

    public int CurrentTimeInAudioFile()
    {
      // 32 bytes per ms at 16 kHz 16-bit mono. Zero-filled reads are not counted.
      double millisecondsPerByte = outFormat.AverageBytesPerSecond / 1000.0;
      return (int)(totalBytesReadFromStream / millisecondsPerByte);
    }

    public void Dispose()
    {
      if (currentStream != null)
      {
        currentStream.Dispose();
      }
      if (StreamBufferMutex != null)
      {
        StreamBufferMutex.Dispose();
      }
      buffer = null;
      if (mp3ToWav != null)
      {
        mp3ToWav.Dispose();
      }
      mp3ToWav = null;
      if (inputStream != null)
      {
        inputStream.Dispose();
      }
    }
  }
}
