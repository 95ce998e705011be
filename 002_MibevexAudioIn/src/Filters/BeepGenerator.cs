using System;
using System.Linq;

namespace Mibevex.AudioIn.Filters
{
    /// <summary>
    /// klasse som kan generere sinustoner i 16 bit PCM MONO SAMPLES raw audio.
    /// </summary>
    public class BeepGenerator
    {
        /// <summary>
        /// Genererer Sinustoner
        /// </summary>
        /// <param name="sampleRate">sample rate i hz</param>
        /// <param name="totalTimeMs">Genererer i millisekunder</param>
        /// <param name="singleBeepMs">pause / stilhed angivet i millisekunder</param>
        /// <returns>Raw audio som sinustoner i 16bit PCM MONO SAMPLES</returns>
        public byte[] Create16BitBeeps(int sampleRate, int totalTimeMs, int singleBeepMs)
        {
            // sampleRate / 1000 truncates first: 44100 Hz for 1000 ms gives 44 * 1000 = 44000
            // samples.
            int size = sampleRate / 1000 * totalTimeMs;
            int beepTicks = sampleRate / 1000 * singleBeepMs;

            float[] floats = new float[size];

            int minFreqHz = 500;
            int maxFreqHz = 4000;

            Random rnd = new Random();

            // Only beeps that end strictly before size are written; the rest stays 0. At 8000 Hz,
            // 1000 ms total and 250 ms beeps give 8000 samples and three beeps, with the last 2000
            // samples silent. beepTicks must be above 0, or bb never advances.
            for (int bb = 0; bb + beepTicks < size; bb += beepTicks)
            {
                float freq = (float)(minFreqHz + rnd.NextDouble() * (maxFreqHz - minFreqHz));

                for (int i = 0; i < beepTicks; i++)
                {
                    floats[bb + i] = (float)Math.Cos(2 * Math.PI * (bb + i) / (double)sampleRate * (freq));
                }
            }
            byte[] returnBytes = new byte[floats.Length * 2];
            // Scales the loudest sample to 32767. Max throws when size is 0.
            float k = 32767f / floats.Select(x => Math.Abs(x)).Max();
            for (int i = 0; i < floats.Length; i++)
            {
                byte f = 0;
                byte s = 0;
                NormalizedToBytes_16(floats[i], k, out f, out s);
                returnBytes[i * 2] = f;
                returnBytes[i * 2 + 1] = s;
            }

            return returnBytes;
        }
        /// <summary>
        /// Genererer en sinustone
        /// </summary>
        /// <param name="sampleRate">sample rate i hz</param>
        /// <param name="totalTimeMs">Genererer i millisekunder</param>
        /// <param name="frequence">sinus tonens frekvens i hz</param>
        /// <returns>Raw audio som en Sinustone i 16bit PCM MONO SAMPLES</returns>
        public byte[] CreateSingle16BitBeep(int sampleRate, int totalTimeMs, int frequence)
        {
            int size = sampleRate / 1000 * totalTimeMs;
            float[] floats = new float[size];
            
            for (int i = 0; i < size; i++)
            {
                floats[i] = (float)Math.Cos(2 * Math.PI * i / (double)sampleRate * (frequence));
            }

            byte[] returnBytes = new byte[floats.Length * 2];
            float k = 32767f / floats.Select(x => Math.Abs(x)).Max();
            for (int i = 0; i < floats.Length; i++)
            {
                byte f = 0;
                byte s = 0;
                NormalizedToBytes_16(floats[i], k, out f, out s);
                returnBytes[i * 2] = f;
                returnBytes[i * 2 + 1] = s;
            }

            return returnBytes;
        }

        private void NormalizedToBytes_16(float value, float k, out byte firstByte, out byte secondByte)
        {
            Int16 sample_16 = (short)(value * k);

            // Low byte first, high byte second.
            firstByte = (byte)(sample_16 & 0x00FF);
            secondByte = (byte)(sample_16 >> 8);
        }
    }
}
