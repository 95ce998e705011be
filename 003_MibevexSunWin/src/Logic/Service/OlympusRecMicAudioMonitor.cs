using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// Monitors the low level audio of the OLYMPUS RecMic capture endpoint, so that an active
    /// dictation microphone can be detected when the OLYMPUS Dictation Adapter suppresses the
    /// speech events that would normally report a toggle of the physical microphone switch.
    /// </summary>
    /// <remarks>
    /// The liveness score measures the high frequency activity of the stream.
    /// </remarks>
    internal sealed class OlympusRecMicAudioMonitor : IDisposable
    {
        /// <summary>
        /// The score after the press must exceed the score before it by this factor for the
        /// microphone to be detected as live, and fall below its inverse for the microphone to be
        /// detected as muted.
        /// </summary>
        private const double MinimumScoreRatio = 1.15;

        /// <summary>
        /// The length of the captured audio that is kept available.
        /// </summary>
        private const int RingSeconds = 4;

        /// <summary>
        /// The length of the chunks that the rise of the liveness score is measured over.
        /// </summary>
        private const int ChunkMilliseconds = 20;

        /// <summary>
        /// Only the first channel of each frame is kept, so the ring holds one float per frame,
        /// scaled to the range -1 to 1.
        /// </summary>
        private readonly ILogger logger;
        private readonly WasapiCapture capture;
        private readonly int sampleRate;
        private readonly int channels;
        private readonly bool isFloat;
        private readonly int bytesPerSample;
        private readonly object ringLock = new object();
        private readonly float[] ring;
        private long totalSamples;
        private bool isDisposed;

        /// <summary>
        /// Gets the name of the monitored capture endpoint.
        /// </summary>
        public string EndpointName { get; }

        private OlympusRecMicAudioMonitor(MMDevice endpoint, ILogger logger)
        {
            this.logger = logger;
            this.EndpointName = endpoint.FriendlyName;

            // Recording starts inside the constructor, so a monitor returned by TryCreate is
            // already filling the ring buffer.
            this.capture = new WasapiCapture(endpoint);
            WaveFormat waveFormat = this.capture.WaveFormat;

            this.sampleRate = waveFormat.SampleRate;
            // A reported channel count of zero is treated as one, which keeps the frame size in
            // Capture_DataAvailable above zero.
            this.channels = Math.Max(1, waveFormat.Channels);
            this.bytesPerSample = waveFormat.BitsPerSample / 8;
            this.isFloat = waveFormat.Encoding == WaveFormatEncoding.IeeeFloat
                || waveFormat.Encoding == WaveFormatEncoding.Extensible && waveFormat.BitsPerSample == 32; // 32 bit IEEE float when part of the extensible format

            // Only 32 bit float and 16 bit integer samples can be decoded; any other format fails
            // here, and TryCreate turns the failure into a null result.
            if(!this.isFloat && waveFormat.BitsPerSample != 16)
            {
                throw new NotSupportedException("Unsupported RecMic audio format: " + waveFormat);
            }

            // The ring holds RingSeconds of first-channel samples, e.g. 48000 Hz times 4 gives
            // 192000 floats; audio older than that is overwritten.
            this.ring = new float[this.sampleRate * RingSeconds];

            this.capture.DataAvailable += this.Capture_DataAvailable;
            this.capture.RecordingStopped += (s, e) =>
            {
                // StopRecording in Dispose raises this event as well, so the warning is only
                // logged for a stop that was not asked for.
                if(e.Exception != null && !this.isDisposed)
                {
                    this.logger.LogWarning(e.Exception, "Stopped monitoring the audio of " + this.EndpointName);
                }
            };

            this.capture.StartRecording();
        }

        /// <summary>
        /// Tries to open the capture endpoint of the RecMic.
        /// </summary>
        /// <remarks>
        /// Returns <c>null</c> when the endpoint can not be found or opened.
        /// </remarks>
        public static OlympusRecMicAudioMonitor TryCreate(uint vendorId, uint productId, ILogger logger)
        {
            // The ID is formatted as four upper-case hex digits each, e.g. vendor 0x7B4 and
            // product 0x218 give "VID_07B4&PID_0218", matched against the endpoint properties
            // without regard to case.
            string usbId = "VID_" + vendorId.ToString("X4") + "&PID_" + productId.ToString("X4");

            try
            {
                MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator();
                // The first active capture endpoint that matches is used; any further matching
                // endpoint is ignored.
                foreach(MMDevice endpoint in deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
                {
                    if(EndpointBelongsTo(endpoint, usbId))
                    {
                        OlympusRecMicAudioMonitor monitor = new OlympusRecMicAudioMonitor(endpoint, logger);

                        logger.LogInformation("Monitors the audio of '" + monitor.EndpointName + "' (" + usbId + ") to detect whether the RecMic microphone is muted");
                        return monitor;
                    }
                }

                logger.LogWarning("Found no audio capture endpoint for the RecMic (" + usbId + "), cannot detect whether the RecMic microphone is muted");
            }
            catch(Exception ex)
            {
                logger.LogWarning(ex, "Failed to monitor the audio of the RecMic (" + usbId + "), cannot detect whether the RecMic microphone is muted");
            }

            return null;
        }

        /// <summary>
        /// Checks whether a capture endpoint belongs to the USB device with the given ID.
        /// </summary>
        private static bool EndpointBelongsTo(MMDevice endpoint, string usbId)
        {
            PropertyStore properties = endpoint.Properties;

            // Every property is searched, not one known key, so the USB ID is found in whichever
            // string property holds it.
            for(int index = 0; index < properties.Count; index++)
            {
                try
                {
                    if(properties[index].Value is string text && text.Contains(usbId, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch
                {
                    // Some properties can not be read as values, and are simply not strings
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the most recent audio of the endpoint in the ring buffer.
        /// </summary>
        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Each frame starts with its first channel, so stepping by the frame size reads one
            // sample per frame; a partial frame at the end of the buffer is dropped.
            int frameSize = this.bytesPerSample * this.channels;

            lock(this.ringLock)
            {
                for(int offset = 0; offset + frameSize <= e.BytesRecorded; offset += frameSize)
                {
                    // Only the first channel of each frame is kept
                    float sample = this.isFloat
                        ? BitConverter.ToSingle(e.Buffer, offset)
                        : BitConverter.ToInt16(e.Buffer, offset) / 32768.0f;

                    // totalSamples never wraps, so the remainder gives the ring slot, and
                    // totalSamples minus the ring length is the oldest sample still held.
                    this.ring[this.totalSamples % this.ring.Length] = sample;
                    this.totalSamples++;
                }
            }
        }

        /// <summary>
        /// Gets the index of the next sample that the capture stream receives.
        /// </summary>
        public long Position
        {
            get
            {
                lock(this.ringLock)
                {
                    return this.totalSamples;
                }
            }
        }

        /// <summary>
        /// Converts a length in milliseconds to a sample count of the capture stream.
        /// </summary>
        public int SamplesFromMilliseconds(int milliseconds)
        {
            // Widening to long before multiplying keeps large millisecond values from overflowing,
            // e.g. 48000 Hz and 20 ms give 960 samples.
            return (int)((long)this.sampleRate * milliseconds / 1000);
        }

        /// <summary>
        /// Measures the liveness of the most recent audio that starts at a recording position.
        /// </summary>
        /// <returns>
        /// The liveness score, i.e. how much high frequency activity the audio holds, or
        /// <c>null</c> when the audio is no longer available in the ring buffer.
        /// </returns>
        public double? Score(long start, int count)
        {
            float[] samples = new float[count];

            lock(this.ringLock)
            {
                // Fails when the range starts before the stream, has not fully arrived yet, or has
                // already been overwritten in the ring.
                if(start < 0 || start + count > this.totalSamples || start < this.totalSamples - this.ring.Length)
                {
                    return null;
                }

                for(int index = 0; index < count; index++)
                {
                    samples[index] = this.ring[(start + index) % this.ring.Length];
                }
            }

            // The copy is taken under the lock and scored outside it, so the capture thread is not
            // held up by the scoring.
            return LivenessScore(samples, this.SamplesFromMilliseconds(ChunkMilliseconds));
        }

        /// <summary>
        /// Measures the liveness of audio once it has reached the buffer.
        /// </summary>
        /// <remarks>
        /// Returns <c>null</c> when the audio has not arrived before the timeout, or the monitor
        /// is disposed while waiting.
        /// </remarks>
        public async Task<double?> ScoreWhenAvailable(long start, int count, TimeSpan timeout)
        {
            DateTime deadline = DateTime.UtcNow + timeout;

            // Polls every 50 ms instead of waiting on the capture event; the deadline is only
            // checked between polls.
            while(this.Position < start + count)
            {
                if(this.isDisposed || DateTime.UtcNow > deadline)
                {
                    return null;
                }

                await Task.Delay(50).ConfigureAwait(false);
            }

            return this.Score(start, count);
        }

        /// <summary>
        /// Measures how much high frequency activity the audio holds.
        /// </summary>
        /// <remarks>
        /// The result is the median of the root mean square sample-to-sample change of the
        /// chunks, so that an occasional burst such as a click or a cough does not move the score.
        /// </remarks>
        private static double LivenessScore(float[] samples, int chunkSize)
        {
            System.Collections.Generic.List<double> roots = new System.Collections.Generic.List<double>();

            // Samples left over after the last whole chunk are not scored; fewer samples than one
            // chunk give a score of zero.
            for(int start = 0; start + chunkSize <= samples.Length; start += chunkSize)
            {
                double energy = 0.0;

                for(int index = start + 1; index < start + chunkSize; index++)
                {
                    double change = samples[index] - samples[index - 1];
                    energy += change * change;
                }

                // Each chunk of n samples has n - 1 differences, so the mean is taken over
                // chunkSize - 1.
                roots.Add(Math.Sqrt(energy / (chunkSize - 1)));
            }

            if(roots.Count == 0)
            {
                return 0.0;
            }

            roots.Sort();
            // With an even chunk count the upper of the two middle values is taken, e.g. index 2
            // of 4.
            return roots[roots.Count / 2];
        }

        /// <summary>
        /// Decides whether the microphone is live when the button is pressed.
        /// </summary>
        /// <remarks>
        /// Returns <c>null</c> when the scores do not allow a decision.
        /// </remarks>
        public static bool? IsLiveAfterPress(double scoreBefore, double scoreAfter)
        {
            // A score of zero or below counts as silence; a rise from silence is read as live and
            // a fall to silence as muted.
            if(scoreBefore <= 0.0 && scoreAfter <= 0.0)
            {
                return null;
            }

            if(scoreBefore <= 0.0)
            {
                return true;
            }

            if(scoreAfter <= 0.0)
            {
                return false;
            }

            double ratio = scoreAfter / scoreBefore;

            if(ratio >= MinimumScoreRatio)
            {
                return true;
            }

            // The band between the inverse and the factor, roughly 0.87 to 1.15, gives no
            // decision, so small drifts in level never flip the state.
            if(ratio <= 1.0 / MinimumScoreRatio)
            {
                return false;
            }

            return null;
        }

        public void Dispose()
        {
            if(this.isDisposed)
            {
                return;
            }

            // The flag is set before stopping, so the RecordingStopped handler and
            // ScoreWhenAvailable both see the monitor as disposed.
            this.isDisposed = true;

            try
            {
                this.capture.StopRecording();
                this.capture.Dispose();
            }
            catch(Exception ex)
            {
                this.logger.LogDebug(ex, "Failed to stop monitoring the audio of " + this.EndpointName);
            }
        }
    }
}
