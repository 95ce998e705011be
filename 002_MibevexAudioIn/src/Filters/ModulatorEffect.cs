/*
 * Multiplies 16-bit little-endian mono PCM by a cosine whose frequency is Intensity times 400. It
 * rescales the result so the loudest input sample maps to full scale, and it overwrites the input
 * array in place and returns it.
 */
using System;

namespace Mibevex.AudioIn.Filters
{
    /// <summary>
    /// Ruge modulation Filter implementation til 16 bit PCM MONO SAMPLES raw audio.
    /// </summary>
    public class ModulatorEffect
    {
        public ModulatorEffect()
        {
        }
        /// <summary>
        /// Filter Implementation
        /// </summary>
        /// <param name="inputProcessParameters">Raw audio: 16 bit PCM MONO SAMPLES</param>
        /// <param name="SampleRate">Audio sample rate i Hz</param>
        /// <returns>Raw audio: 16 bit PCM MONO SAMPLES</returns>
        public byte[] Process(byte[] inputProcessParameters, int SampleRate)
        {
            // The first pass finds the peak absolute normalized sample. It has to finish before
            // anything is written, because the second pass overwrites the array it reads from. A
            // trailing odd byte is skipped in both passes.
            float max = 0;

            for (int i = 0; i + 1 < inputProcessParameters.Length; i += 2)
            {
                var f = inputProcessParameters[i];
                var s = inputProcessParameters[i + 1];
                float sample = BytesToNormalized_16(f, s);
                if (max < Math.Abs(sample))
                    max = Math.Abs(sample);
            }
            // k maps the input peak to 32767. Because the cosine factor is at most 1 in magnitude,
            // every modulated sample stays within that peak and inside Int16 range.
            float k = 32767f / max;

            for (int i = 0; i + 1 < inputProcessParameters.Length; i += 2)
            {
                var firstByte = inputProcessParameters[i];
                var secondByte = inputProcessParameters[i + 1];

                float sample = BytesToNormalized_16(firstByte, secondByte);

                // The cosine phase is driven by the byte offset i, which advances by 2 for each
                // sample.
                sample = (float)(Math.Cos(2 * Math.PI * Intensity * 400 * i / SampleRate) * sample);

                NormalizedToBytes_16(sample, k, out firstByte, out secondByte);

                inputProcessParameters[i] = firstByte;
                inputProcessParameters[i + 1] = secondByte;

            }

            return inputProcessParameters;
        }

        /// <summary>
        /// Modulationsfrekvensen er angivet i Hz.
        /// </summary>
        public float Intensity { get; set; }

        #region helper methods

        private float BytesToNormalized_16(byte firstByte, byte secondByte)
        {
            // The low byte comes first and the high byte second, assembled little-endian into a
            // signed sample.
            Int16 sample_16 = (Int16)((((Int16)secondByte) << 8) | (Int16)firstByte);

            return (float)sample_16 / 32678f;
        }

        private void NormalizedToBytes_16(float value, float k, out byte firstByte, out byte secondByte)
        {
            Int16 sample_16 = (short)(value * k);

            firstByte = (byte)(sample_16 & 0x00FF);
            secondByte = (byte)(sample_16 >> 8);
        }

        #endregion
    }
}
