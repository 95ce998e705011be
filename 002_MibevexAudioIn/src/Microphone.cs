/*
 * Records from a WaveIn device at 16 kHz, 16-bit mono, and hands each captured block to
 * subscribers both raw and after silence filtering. When SaveAllAudio is set, raw PCM is appended
 * to a .pcm file during capture. SaveToWavFile or Dispose turns that file into a WAV file and
 * deletes the .pcm file, and after that StartRecording refuses to run. syncLock guards the
 * recording flags, the byte counter and the save stream. recordingFinished is signalled whenever
 * no capture is running, and both save paths wait on it before touching the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Wave;
using Mibevex.AudioIn.Settings;
using Mibevex.AudioIn.Silence_Detection;
using System.Threading;

namespace Mibevex.AudioIn
{
  public class Microphone : IDisposable, IMicrophone
  {
    private readonly WaveIn waveSource;
    private readonly SilenceDetectionFilter silenceDetectionFilter;
    private readonly MicrophoneSettings settings;
    /// <summary>
    /// Counts raw bytes since construction; StartRecording does not reset it.
    /// </summary>
    private long totalBytesRecorded;
    private bool isRecording;
    /// <summary>
    /// Marks a stop asked for by this class, so OnRecordingStopped can tell it apart from a
    /// device-side stop.
    /// </summary>
    private bool stopRequested;
    private bool disposed;
    private Stream saveAudioStream = null;
    private string savedPcmAudioFile = null;
    private string savedWavAudioFile = null;

    public event EventHandler OnAudioInputStopped;
    public event EventHandler<byte[]> OnFilteredAudioAvailable = null;
    public event EventHandler<byte[]> OnRawAudioAvailable = null;

    public SilenceDetectionFilter SilenceDetection
    {
      get
      {
        return silenceDetectionFilter;
      }
    }

    public Microphone(MicrophoneSettings settings) : this(settings, 0) { }

    readonly object syncLock = new object();
    /// <summary>
    /// Starts signalled because nothing is recording; StartRecording resets it, and
    /// OnRecordingStopped or a failed start sets it again.
    /// </summary>
    readonly ManualResetEventSlim recordingFinished = new ManualResetEventSlim(true);

    public Microphone(MicrophoneSettings settings, int DeviceNumber)
    {
      this.settings = settings ?? throw new ArgumentNullException(nameof(settings));

      if (WaveIn.DeviceCount == 0)
        throw new AudioException("@0NoMicrophoneFound");

      // The device is built on a thread-pool thread, and the constructor blocks until it exists.
      waveSource = Task.Run(() => new WaveIn
      {
        DeviceNumber = DeviceNumber,
        WaveFormat = new WaveFormat(16000, 16, 1)
      }).GetAwaiter().GetResult();
      waveSource.DataAvailable += OnDataAvailable;
      waveSource.RecordingStopped += OnRecordingStopped;
      silenceDetectionFilter = new SilenceDetectionFilter(waveSource.WaveFormat.SampleRate, settings.TrailingSilence, settings.SilenceThreashold);

			if (settings.SaveAllAudio)
			{
				string saveFileName;

				// With SaveAudioFile the WAV goes to exactly that path and the raw data to the
				// same path plus .pcm, so rec.wav pairs with rec.wav.pcm; otherwise both share a
				// timestamped base name in SaveAudioPath.
				if (settings.SaveAudioFile != null)
				{
					saveFileName = settings.SaveAudioFile;
					savedPcmAudioFile = saveFileName + ".pcm";
					savedWavAudioFile = saveFileName;
				}
				else
				{
					saveFileName = Path.Combine(settings.SaveAudioPath, "Stored Audio " + DateTime.Now.ToString("yyyy MM dd - HH mm ss fff"));
					savedPcmAudioFile = saveFileName + ".pcm";
					savedWavAudioFile = saveFileName + ".wav";
				}

				string saveDirectory = Path.GetDirectoryName(savedPcmAudioFile);
				// A bare file name has no directory part, so nothing is created and the relative
				// path is used as given.
				if (!string.IsNullOrEmpty(saveDirectory))
				{
					Directory.CreateDirectory(saveDirectory);
				}

				// FileMode.Create truncates an existing .pcm file of the same name.
				saveAudioStream = new FileStream(savedPcmAudioFile, FileMode.Create, FileAccess.Write);
			}
		}

		private void OnRecordingStopped(object sender, StoppedEventArgs e)
    {
      bool shouldNotifyStopped;
      lock (syncLock)
      {
        // A stop this class requested stays silent unless it carried an error, while a device-side
        // stop always raises OnAudioInputStopped; the event is raised outside the lock.
        shouldNotifyStopped = !stopRequested || e.Exception != null;
        isRecording = false;
        recordingFinished.Set();
      }

      if (shouldNotifyStopped)
        OnAudioInputStopped?.Invoke(this, EventArgs.Empty);
    }

    // DataAvailable is raised on the WaveIn thread.  StopRecording does not wait until it can acquire
    // syncLock because SaveToWavFile/Dispose may already be inside this short critical section.  Waiting
    // there could deadlock when NAudio waits for this callback to finish.
    private void OnDataAvailable(object sender, WaveInEventArgs e)
    {
      if (e.BytesRecorded <= 0)
        return;

      byte[] audio = e.Buffer.AsSpan(0, e.BytesRecorded).ToArray();

      lock (syncLock)
      {
        // The file gets the block before any conversion, so the saved audio keeps the capture
        // format.
        saveAudioStream?.Write(audio);
        totalBytesRecorded += e.BytesRecorded;
      }

      // Clients receive an owned copy so a slow listener cannot observe NAudio's reusable buffer.
      OnRawAudioAvailable?.Invoke(this, audio);

      // Each step takes the output of the one before it, so silence filtering sees the data after
      // both conversions.
      if (waveSource.WaveFormat.BitsPerSample == 32)
        audio = AudioUtil.BitsPerSample32To16(audio);
      if (waveSource.WaveFormat.Channels == 2)
        audio = AudioUtil.StereoToMono(audio);
      if (settings.EnableSilenceDetection)
        audio = silenceDetectionFilter.FilterAudio(audio);

      OnFilteredAudioAvailable?.Invoke(this, audio);
    }

    public int GetSampleRate()
    {
      return waveSource.WaveFormat.SampleRate;
    }

    public int GetBitsPerSample()
    {
      return waveSource.WaveFormat.BitsPerSample;
    }

    public int GetChannels()
    {
      return waveSource.WaveFormat.Channels;
    }

    public void StartRecording()
    {
      lock (syncLock)
      {
        ThrowIfDisposed();

        if (isRecording)
          throw new InvalidOperationException("Microphone is already recording.");

        // After a save the stream is null, so a microphone that saves audio cannot record again.
        if (settings.SaveAllAudio && saveAudioStream == null)
          throw new InvalidOperationException("The audio file has already been saved.");

        // Flags and the event change before the device starts; a failed start undoes them and
        // rethrows.
        stopRequested = false;
        isRecording = true;
        recordingFinished.Reset();

        try
        {
          waveSource.StartRecording();
        }
        catch
        {
          isRecording = false;
          recordingFinished.Set();
          throw;
        }
      }
    }

    public bool IsInSilence()
    {
      return silenceDetectionFilter.IsInSilence();
    }

    public void StopRecording()
    {
      bool stopNative;
      lock (syncLock)
      {
        // Only the first stop of a running recording reaches the device; repeated calls or calls
        // while idle do nothing.
        stopNative = isRecording && !stopRequested;
        if (stopNative)
          stopRequested = true;
      }

      // NAudio synchronously joins its internal thread.  Do not call this while holding syncLock.
      if (stopNative)
        waveSource.StopRecording();
    }

    public int GetMillisecondsRecorded()
    {
      lock (syncLock)
      {
        // The value is bytes per millisecond. Example: 16,000 Hz * 2 bytes * 1 channel = 32,000
        // bytes/s, so 32 per ms, and 64,000 bytes recorded gives 2,000 ms.
        double millisecondsPerByte = waveSource.WaveFormat.AverageBytesPerSecond / 1000.0;
        return (int)(totalBytesRecorded / millisecondsPerByte);
      }
    }

    public void SaveToWavFile(string file)
    {
      if (string.IsNullOrWhiteSpace(file))
        throw new ArgumentException("A destination file is required.", nameof(file));

      // Waits until OnRecordingStopped has run, so capture has ended before the file is converted.
      StopRecording();
      recordingFinished.Wait();

      lock (syncLock)
      {
        ThrowIfDisposed();
        SaveToWavFileCore(file);
      }
    }

    /// <summary>Must only be called while <see cref="syncLock"/> is held after data delivery has stopped.</summary>
    private void SaveToWavFileCore(string file)
    {
      // Fails when audio saving was off, or when the .pcm file was already converted and deleted,
      // so a second save throws.
      if (string.IsNullOrEmpty(savedPcmAudioFile) || !File.Exists(savedPcmAudioFile))
        throw new InvalidOperationException("No recorded PCM file is available.");

      // Close the raw file explicitly because File.Delete below would otherwise depend on finalization.
      saveAudioStream?.Dispose();
      saveAudioStream = null;

      // The raw bytes are read back in the capture format they were written in.
      using (Stream pcmInputStream = File.OpenRead(savedPcmAudioFile))
      using (var rawStream = new RawSourceWaveStream(pcmInputStream, waveSource.WaveFormat))
        WaveFileWriter.CreateWaveFile(file, rawStream);

      File.Delete(savedPcmAudioFile);
    }

    private void ThrowIfDisposed()
    {
      if (disposed)
        throw new ObjectDisposedException(nameof(Microphone));
    }

    public void Dispose()
    {
      lock (syncLock)
      {
        // Setting the flag first makes a second Dispose return at once.
        if (disposed)
          return;
        disposed = true;
      }

      try
      {
        StopRecording();
        recordingFinished.Wait();

        lock (syncLock)
        {
          // Saves automatically only while the .pcm stream is still open, so a recording already
          // saved with SaveToWavFile is not converted again.
          if (saveAudioStream != null && !string.IsNullOrEmpty(savedWavAudioFile))
            SaveToWavFileCore(savedWavAudioFile);
        }
      }
      finally
      {
        // Runs even if the automatic save throws.
        waveSource.DataAvailable -= OnDataAvailable;
        waveSource.RecordingStopped -= OnRecordingStopped;
        waveSource.Dispose();
        saveAudioStream?.Dispose();
        saveAudioStream = null;
        recordingFinished.Dispose();
      }
    }

  }

}
