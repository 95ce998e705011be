using System;
using System.Threading;
using NAudio.Wave;

namespace Mibevex.AudioIn;

/// <summary>
/// Captures raw microphone data.
/// </summary>
public class SimpleMicrophone : IDisposable
{
  public event EventHandler? OnAudioInputStopped;
  public event EventHandler<byte[]>? OnRawAudioAvailable;

  private readonly int deviceNumber;
  private readonly object syncLock = new();
  private readonly WaveFormat waveFormat;
  private WaveIn? waveSource;
  private long totalBytesRecorded;
  private bool isRecording;
  private bool stopRequested;
  private bool disposed;

  public SimpleMicrophone(int deviceNumber, int sampleRate = 16000, int bitsPerSample = 16, int channels = 1)
  {
    this.deviceNumber = deviceNumber;
    waveFormat = new WaveFormat(sampleRate, bitsPerSample, channels);
  }

  /// <summary>
  /// Reports unexpected source termination; user-requested stops do not emit this event.
  /// </summary>
  private void OnRecordingStopped(object? sender, StoppedEventArgs e)
  {
    bool shouldNotifyStopped;
    lock (syncLock)
    {
      // A disposal or stale callback must not revive or raise lifecycle events for the manager.
      if (disposed)
        return;

      // Clearing stopRequested lets StartRecording run again after a stop.
      shouldNotifyStopped = !stopRequested || e.Exception is not null;
      isRecording = false;
      stopRequested = false;
    }

    if (shouldNotifyStopped)
      OnAudioInputStopped?.Invoke(this, EventArgs.Empty);
  }

    /// <summary>
    /// Copies each WaveIn buffer before publishing it so async consumers cannot observe overwritten audio.
    /// </summary>
    private void OnDataAvailable(object? sender, WaveInEventArgs e)
  {
    // The disposed flag is read without the lock. A late callback after disposal is dropped.
    if (disposed || e.BytesRecorded <= 0)
      return;

    // Clients receive owned bytes while WaveIn continues using its internal reusable buffer.
    var audio = e.Buffer.AsSpan(0, e.BytesRecorded).ToArray();
    // Interlocked is used because GetMillisecondsRecorded reads this without syncLock.
    Interlocked.Add(ref totalBytesRecorded, e.BytesRecorded);
    OnRawAudioAvailable?.Invoke(this, audio);
  }

  public WaveFormat? GetWaveFormat()
  {
    return waveSource?.WaveFormat;
  }

  public void StartRecording()
  {
    lock (syncLock)
    {
      ThrowIfDisposed();
      if (isRecording)
        throw new InvalidOperationException("Microphone is already recording or stopping.");

      if (WaveIn.DeviceCount == 0)
          throw new AudioException("@0NoMicrophoneFound");

      if (waveSource is null)
      {
        var newSource = new WaveIn
        {
          DeviceNumber = deviceNumber,
          WaveFormat = waveFormat
        };
        newSource.DataAvailable += OnDataAvailable;
        newSource.RecordingStopped += OnRecordingStopped;
        waveSource = newSource;
      }

      stopRequested = false;
      isRecording = true;

      try
      {
        waveSource.StartRecording();
      }
      catch
      {
        isRecording = false;
        // Detach and release the failed native source. The next start creates a fresh WaveIn.
        waveSource.DataAvailable -= OnDataAvailable;
        waveSource.RecordingStopped -= OnRecordingStopped;
        waveSource.Dispose();
        waveSource = null;
        throw;
      }
    }
  }

  public void StopRecording()
  {
    lock (syncLock)
    {
      if (disposed || !isRecording || stopRequested)
        return;

      stopRequested = true;

      try
      {
        // StopRecording is called while holding syncLock. This callback does not take the lock on
        // the data path, but RecordingStopped does.
        waveSource!.StopRecording();
      }
      catch
      {
        // NAudio did not accept the stop; leave the manager connected to the running recording.
        stopRequested = false;
        throw;
      }
    }
  }

  public int GetMillisecondsRecorded()
  {
    double millisecondsPerByte = waveFormat.AverageBytesPerSecond / 1000.0;
    return (int)(Interlocked.Read(in totalBytesRecorded) / millisecondsPerByte);
  }

  private void ThrowIfDisposed()
  {
    if (disposed)
      throw new ObjectDisposedException(nameof(SimpleMicrophone));
  }

  /// <summary>
  /// Releases the recorder.
  /// </summary>
  public void Dispose()
  {
    lock (syncLock)
    {
      if (disposed)
        return;

      disposed = true;

      if (waveSource is not null)
      {
        waveSource.DataAvailable -= OnDataAvailable;
        waveSource.RecordingStopped -= OnRecordingStopped;
        waveSource.Dispose();
        waveSource = null;
      }

      isRecording = false;
      stopRequested = false;
    }

    GC.SuppressFinalize(this);
  }
}
