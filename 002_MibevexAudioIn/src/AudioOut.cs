/*
 * Plays PCM, WAV and MP3 audio, optionally through pitch and delay effect chains, and writes raw
 * or filtered audio to WAV files. Every play request goes through StartPlayback, which creates a
 * fresh WaveOut, stops whatever is playing and records the new PlaybackSession as the current one
 * under a single lock. A session owns its player and, when given, the source stream, and releases
 * both exactly once when playback stops or start-up fails. Dispose marks the object so no new
 * playback can start and waits for the current session to finish.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.Compression;
using NAudio.Wave.SampleProviders;
using Mibevex.AudioIn.Filters;
using Mibevex.AudioIn.Filters.SkypeFx;
using System.Threading.Tasks;

namespace Mibevex.AudioIn
{
    public class AudioOut : IDisposable
    {
        /// <summary>
        /// Ties one WaveOut to the stream it reads from and publishes the outcome as an Exception,
        /// or null on success, instead of faulting a task.
        /// </summary>
        private sealed class PlaybackSession
        {
            /// <summary>
            /// 0 until Complete first runs, then 1.
            /// </summary>
            private int completed;

            public PlaybackSession(WaveOut player, IDisposable source)
            {
                Player = player;
                Source = source;
            }

            public WaveOut Player { get; }
            public IDisposable Source { get; }
            /// <summary>
            /// Continuations run asynchronously so a waiter does not resume on the thread that
            /// completes the session.
            /// </summary>
            public TaskCompletionSource<Exception?> Completion { get; } =
                new(TaskCreationOptions.RunContinuationsAsynchronously);

            public void Complete(Exception? error)
            {
                // Only the first caller proceeds, so player and source are disposed once however
                // many paths report the end.
                if (Interlocked.Exchange(ref completed, 1) != 0)
                {
                    return;
                }

                try
                {
                    Player.Dispose();
                }
                catch (Exception ex)
                {
                    // The first error wins: a playback error passed in is kept over a disposal
                    // error.
                    error ??= ex;
                }

                try
                {
                    Source?.Dispose();
                }
                catch (Exception ex)
                {
                    error ??= ex;
                }

                Completion.TrySetResult(error);
            }
        }

        private PlaybackSession? currentPlayback;
        private bool disposed;
        private readonly object playbackLock = new();

        public AudioOut()
        {
        }

        private static WaveOut CreatePlayer()
        {
            // The player is constructed on a thread-pool thread while the caller blocks until it
            // exists.
            return Task.Run(() => new WaveOut()).GetAwaiter().GetResult();
        }

        /// <summary>
        /// ownedSource becomes the session's responsibility and is disposed when playback ends or
        /// fails to start; provider itself is not disposed unless it is that source.
        /// </summary>
        private void StartPlayback(IWaveProvider provider, IDisposable? ownedSource = null, bool blockThread = false)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            WaveOut player;
            try
            {
                player = CreatePlayer();
            }
            catch
            {
                // No session exists yet to release the source, so it is disposed here.
                ownedSource?.Dispose();
                throw;
            }

            var session = new PlaybackSession(player, ownedSource);
            // Only clear the field if it still points to this session, since a newer play call may
            // already have replaced it.
            player.PlaybackStopped += (sender, args) =>
            {
                lock (playbackLock)
                {
                    if (ReferenceEquals(currentPlayback, session))
                    {
                        currentPlayback = null;
                    }
                }

                session.Complete(args.Exception);

                if (args.Exception != null)
                {
                    System.Diagnostics.Debug.WriteLine($"Error while playing sound: " + args.Exception.Message);
                }
            };

            try
            {
                // Stopping the previous player, swapping the current session and starting the new
                // one happen under one lock, so Stop and Dispose see either the old or the new
                // session.
                lock (playbackLock)
                {
                    if (disposed)
                    {
                        throw new ObjectDisposedException(nameof(AudioOut));
                    }

                    // The old player's PlaybackStopped handler completes and disposes its own
                    // session.
                    currentPlayback?.Player.Stop();
                    currentPlayback = session;
                    player.Init(provider);
                    player.Play();
                }
            }
            catch
            {
                lock (playbackLock)
                {
                    if (ReferenceEquals(currentPlayback, session))
                    {
                        currentPlayback = null;
                    }
                }

                // Disposes the new player and owned source; the original exception is rethrown.
                session.Complete(null);
                throw;
            }

            if (blockThread)
            {
                // Waits until PlaybackStopped completes the session; the result is an error value,
                // not a thrown exception.
                var playbackError = session.Completion.Task.GetAwaiter().GetResult();
                if (playbackError != null)
                {
                    throw new InvalidOperationException("Audio playback failed.", playbackError);
                }
            }
        }

        private static RawSourceWaveStream CreateRawStream(byte[] rawAudio, int samplesPerSec, int bitsPerSample,
            int channels)
        {
            var waveFormat = new WaveFormat(samplesPerSec, bitsPerSample, channels);
            return new RawSourceWaveStream(rawAudio, 0, rawAudio.Length, waveFormat);
        }

        /// <summary>
        /// The caller keeps ownership of waveProvider; nothing is disposed for it.
        /// </summary>
        public void PlaySound(IWaveProvider waveProvider)
        {
            StartPlayback(waveProvider);
        }

        /// <summary>
        /// Plays a sound from raw audio data.
        /// </summary>
        /// <param name="RawAudio">Raw audio bytes</param>
        /// <param name="SamplesPerSec">Samples per second</param>
        /// <param name="BitsPerSample">Bits per sample</param>
        /// <param name="Channels">Number of audio channels</param>
        public void PlaySound(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels,
            bool blockThread = false)
        {
            // The stream passes to the session, which disposes it after playback.
            var audioStream = CreateRawStream(RawAudio, SamplesPerSec, BitsPerSample, Channels);
            StartPlayback(audioStream, audioStream, blockThread);
        }

        public void PlaySound(string file, bool blockThread = false)
        {
            // Only the lowercased extension decides the reader, e.g. "Intro.MP3" gives ".mp3";
            // content is not inspected.
            var extention = System.IO.Path.GetExtension(file).ToLowerInvariant();
            WaveStream audioStream;
            switch (extention)
            {
                case ".mp3":
                    audioStream = new Mp3FileReader(file);
                    break;

                case ".wav":
                    audioStream = new WaveFileReader(file);
                    break;

                default:
                    throw new NotSupportedException($"Unsupported audio format: {extention}");
            }

            StartPlayback(audioStream, audioStream, blockThread);
        }

        /// <summary>
        /// startTime is in milliseconds and the file is always read as WAV; a failed seek disposes
        /// the reader before rethrowing.
        /// </summary>
        public void PlaySound(string file, int startTime, bool blockThread = false)
        {
            var audioStream = new WaveFileReader(file);
            try
            {
                audioStream.CurrentTime = TimeSpan.FromMilliseconds(startTime);
            }
            catch
            {
                audioStream.Dispose();
                throw;
            }

            StartPlayback(audioStream, audioStream, blockThread);
        }

        public void Stop()
        {
            lock (playbackLock)
            {
                if (disposed)
                {
                    return;
                }

                currentPlayback?.Player.Stop();
            }
        }

        /// <summary>
        /// TotalTime is the byte length over the format's average bytes per second: 88200 bytes at
        /// 44100 Hz, 16 bits, mono is 88200 B/s, giving 1000; any fraction of a millisecond is
        /// truncated.
        /// </summary>
        public int CalculateTotalMilliseconds(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            using var audioStream = CreateRawStream(RawAudio, SamplesPerSec, BitsPerSample, Channels);

            return (int)audioStream.TotalTime.TotalMilliseconds;
        }

        /// <summary>
        /// Plays a sound from raw audio data through the Robot filter. Converting a normal voice into a sounds matching the voice of a robot.
        /// </summary>
        /// <param name="RawAudio">Raw audio bytes</param>
        /// <param name="SamplesPerSec">Samples per second</param>
        /// <param name="BitsPerSample">Bits per sample</param>
        /// <param name="Channels">Number of audio channels</param>
        public void PlaySoundThroughRobotFilter(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            var audioStream = CreateRawStream(RawAudio, SamplesPerSec, BitsPerSample, Channels);

            try
            {
                // The raw bytes are read as float samples and passed through the pitch effect
                // before reaching the player.
                var fxStream = new EffectStream(audioStream.ToSampleProvider());
                var pitchEffect = new SuperPitch();
                fxStream.AddEffect(pitchEffect);

                pitchEffect.Sliders[0].Value = 1.35f; //PitchShift (0.0-2.0)
                pitchEffect.Sliders[7].Value = 1f; //Overlap  (1.0-20.0)
                pitchEffect.Slider();

                // The effect stream is played, but the raw stream is the one handed over for
                // disposal.
                StartPlayback(fxStream.ToWaveProvider(), audioStream);
            }
            catch
            {
                audioStream.Dispose();
                throw;
            }
        }

        public void SaveSound(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels, string path)
        {
            using var audioStream = CreateRawStream(RawAudio, SamplesPerSec, BitsPerSample, Channels);

            WaveFileWriter.CreateWaveFile(path, audioStream);
        }

        private static EffectStream CreateRobotFilter2(byte[] rawAudio, int samplesPerSec, int bitsPerSample,
            int channels, out RawSourceWaveStream audioStream)
        {
            // The modulator works on a copy, leaving the caller's array as it was passed.
            var audio = (byte[])rawAudio.Clone();
            audio = new ModulatorEffect() { Intensity = 0.1f }.Process(audio, samplesPerSec);

            // The stream is returned through the out parameter so callers can dispose it once the
            // effect stream is no longer read; on failure here it is disposed before rethrowing.
            audioStream = CreateRawStream(audio, samplesPerSec, bitsPerSample, channels);

            try
            {
                var fxStream = new EffectStream(audioStream.ToSampleProvider());
                var pitchEffect = new SuperPitch();
                fxStream.AddEffect(pitchEffect);

                pitchEffect.Sliders[1].Value = 3f;
                pitchEffect.Sliders[7].Value = 1f; //Overlap  (1.0-20.0)
                pitchEffect.Slider();

                // Two Delay effects with the same decay are chained after the pitch effect, in the
                // order added.
                var delay = new Delay();
                fxStream.AddEffect(delay);
                delay.Sliders[0].Value = 15f; //Decay
                delay.Slider();

                var delay2 = new Delay();
                fxStream.AddEffect(delay2);
                delay2.Sliders[0].Value = 15f; //Decay
                delay2.Slider();

                return fxStream;
            }
            catch
            {
                audioStream.Dispose();
                throw;
            }
        }

        public void PlaySoundThroughRobotFilter2(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            var fxStream = CreateRobotFilter2(RawAudio, SamplesPerSec, BitsPerSample, Channels, out var audioStream);

            try
            {
                StartPlayback(fxStream.ToWaveProvider(), audioStream);
            }
            catch
            {
                audioStream.Dispose();
                throw;
            }
        }

        public void SaveRobotFilter2Sound(byte[] RawAudio, int SamplesPerSec, int BitsPerSample, int Channels,
            string path)
        {
            var fxStream = CreateRobotFilter2(RawAudio, SamplesPerSec, BitsPerSample, Channels,
                out var audioStream);

            using (audioStream)
            {
                // The whole effect chain is read into the file before the raw stream is disposed
                // by the using block.
                WaveFileWriter.CreateWaveFile(path, fxStream.ToWaveProvider());
            }
        }

        public void Dispose()
        {
            PlaybackSession? playbackToDispose;
            lock (playbackLock)
            {
                if (disposed)
                {
                    return;
                }

                // Set before stopping so a concurrent StartPlayback throws ObjectDisposedException
                // instead of starting a new session.
                disposed = true;
                playbackToDispose = currentPlayback;
                playbackToDispose?.Player.Stop();
            }

            // Waiting happens outside the lock because the PlaybackStopped handler needs that lock
            // to finish the session.
            playbackToDispose?.Completion.Task.GetAwaiter().GetResult();
        }
    }
}
