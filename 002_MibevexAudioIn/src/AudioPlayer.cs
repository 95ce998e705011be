/*
 * Plays raw PCM buffers through one shared float mixer that feeds a WaveOutEvent device. The
 * device is created lazily when the first sound is added, and torn down when playback stops with
 * an error so the next sound recreates it; errors reach callers through OnAudioPlaybackStopped.
 * Each Play call first clears the mixer, so only the newest sound is heard.
 */
using System;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Mibevex.AudioIn
{
    public class AudioPlayer : IDisposable
    {
        private readonly MixingSampleProvider mixer;
        /// <summary>
        /// Target PCM format: input to the second Play overload must already be in it, and the
        /// first overload converts to it.
        /// </summary>
        private readonly WaveFormat waveFormat;
        public event EventHandler<Exception>? OnAudioPlaybackStopped;
        private IWavePlayer? outputDevice;
        private bool isInitialized;
        private WaveFormatConversionStream? conversionStream;

        public AudioPlayer(int samplesPerSecond, int channels, int bitsPerSample)
        {
            waveFormat = new WaveFormat(samplesPerSecond, bitsPerSample, channels);

            // ReadFully makes the mixer return silence when it has no inputs, so the device keeps
            // running between sounds.
            mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(samplesPerSecond, channels))
            {
                ReadFully = true
            };
        }

        /// <summary>
        /// Replaces any existing device; on failure the exception is reported through the event and
        /// the sound is dropped.
        /// </summary>
        private bool TryInitialize()
        {
            if (outputDevice != null)
            {
                outputDevice.PlaybackStopped -= WaveOut_PlaybackStopped;
                outputDevice.Dispose();
                outputDevice = null;
            }

            try
            {
                outputDevice = new WaveOutEvent();
                outputDevice.Init(mixer);
                outputDevice.PlaybackStopped += WaveOut_PlaybackStopped;
                outputDevice.Play();
                isInitialized = true;
                return true;
            }
            catch (Exception exception)
            {
                OnAudioPlaybackStopped?.Invoke(this, exception);
                return false;
            }
        }

        private void WaveOut_PlaybackStopped(object? sender, StoppedEventArgs e)
        {
            // A stop without an exception is ignored; only an error releases the device and resets
            // isInitialized.
            if (isInitialized && e.Exception != null)
            {
                outputDevice!.PlaybackStopped -= WaveOut_PlaybackStopped; //Ensure that we detach from this event to prevent memory leak
                outputDevice.Dispose();
                outputDevice = null;
                isInitialized = false;

                OnAudioPlaybackStopped?.Invoke(sender, e.Exception);
            }
        }

        private void AddMixerInput(ISampleProvider input)
        {
            if (!isInitialized)
            {
                //Return and exit on error with pre-initializing (do not wait for PlaybackStopped event)
                if (!TryInitialize())
                {
                    return;
                }
            }

            mixer.AddMixerInput(input);
        }

        public void Play(byte[] rawAudio, int samplesPerSecond, int channels, int bitsPerSample, bool blockThread = false)
        {
            Stop();

            var waveForm = new WaveFormat(samplesPerSecond, bitsPerSample, channels);
            var stream = new MemoryStream(rawAudio);
            var rawSourceStream = new RawSourceWaveStream(stream, waveForm);
            // Converts from the given format to the player's format; the mixer only accepts inputs
            // matching its sample rate and channel count.
            var waveFormatStream = new WaveFormatConversionStream(waveFormat, rawSourceStream);
            // Kept so Stop can dispose it.
            conversionStream = waveFormatStream;
            // Wave16ToFloatProvider needs 16-bit PCM, so the player's format must use 16 bits.
            var waveToFloatProvider = new Wave16ToFloatProvider(waveFormatStream);

            AddMixerInput(waveToFloatProvider.ToSampleProvider());

            if (blockThread)
            {
                // Sleeps for the source length, e.g. 44100 bytes of 16-bit mono at 22050 Hz for
                // 1000 ms, without tracking the device.
                System.Threading.Thread.Sleep((int)rawSourceStream.TotalTime.TotalMilliseconds);
            }
        }

        public void Play(byte[] rawAudio, bool blockThread = false)
        {
            Stop();

            var stream = new MemoryStream(rawAudio);
            var rawSourceStream = new RawSourceWaveStream(stream, waveFormat);
            var waveToFloatProvider = new Wave16ToFloatProvider(rawSourceStream);

            AddMixerInput(waveToFloatProvider.ToSampleProvider());

            if (blockThread)
            {
                System.Threading.Thread.Sleep((int)rawSourceStream.TotalTime.TotalMilliseconds);
            }
        }

        public void Stop()
        {
            // Inputs are removed at once; the device keeps running on the mixer's silence.
            mixer.RemoveAllMixerInputs();
            conversionStream?.Dispose();
            conversionStream = null;
        }

        public void Dispose()
        {
            Stop();
            if (outputDevice != null)
            {
                outputDevice.PlaybackStopped -= WaveOut_PlaybackStopped;
                outputDevice.Dispose();
                outputDevice = null;
            }
        }
    }
}
