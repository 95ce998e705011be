using System;
using System.IO;
using Microsoft.Extensions.Logging;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Mibevex.AudioIn
{
    /// <summary>
    /// Opens an audio file as a PCM WAV reader for recognition from a file.
    /// </summary>
    public static class AudioConverter
    {
        /// <summary>
        /// The format the recognizers are fed live: 16 kHz, 16-bit mono.
        /// </summary>
        public static readonly WaveFormat RecognitionFormat = new WaveFormat(16000, 16, 1);

        /// <summary>
        /// A PCM WAV that needs no conversion is opened where it is. Anything else (MP3, other
        /// formats the reader knows, or a WAV in another format when resampleToRecognitionFormat is
        /// set) is converted into a WAV written at resampledTempFile, which the caller deletes.
        /// Throws when the file can't be read.
        /// </summary>
        public static WaveFileReader GetWavStream(string file, bool resampleToRecognitionFormat, string resampledTempFile, ILogger logger)
        {
            if (string.Equals(Path.GetExtension(file), ".wav", StringComparison.OrdinalIgnoreCase))
            {
                var wav = new WaveFileReader(file);
                bool isPcm = wav.WaveFormat.Encoding == WaveFormatEncoding.Pcm;
                if (isPcm && (!resampleToRecognitionFormat || IsRecognitionFormat(wav.WaveFormat)))
                {
                    return wav;
                }
                wav.Dispose();
            }

            using (var reader = new AudioFileReader(file))
            {
                logger?.LogInformation("Converting {File} from {Format} to a WAV file", file, reader.WaveFormat);

                ISampleProvider samples = reader;
                if (resampleToRecognitionFormat)
                {
                    if (samples.WaveFormat.Channels == 2)
                    {
                        samples = new StereoToMonoSampleProvider(samples);
                    }
                    else if (samples.WaveFormat.Channels > 2)
                    {
                        throw new NotSupportedException($"Audio with {samples.WaveFormat.Channels} channels is not supported.");
                    }
                    if (samples.WaveFormat.SampleRate != RecognitionFormat.SampleRate)
                    {
                        samples = new WdlResamplingSampleProvider(samples, RecognitionFormat.SampleRate);
                    }
                }

                WaveFileWriter.CreateWaveFile(resampledTempFile, samples.ToWaveProvider16());
            }

            return new WaveFileReader(resampledTempFile);
        }

        private static bool IsRecognitionFormat(WaveFormat format)
        {
            return format.SampleRate == RecognitionFormat.SampleRate
                && format.BitsPerSample == RecognitionFormat.BitsPerSample
                && format.Channels == RecognitionFormat.Channels;
        }
    }
}
