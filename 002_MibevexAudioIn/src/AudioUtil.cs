/*
 * Byte-level PCM helpers: one converts 32-bit float samples to 16-bit integers, the other averages
 * interleaved 16-bit stereo pairs into mono.
 */
using System;

namespace Mibevex.AudioIn
{
    internal class AudioUtil
    {
        public static byte[] BitsPerSample32To16(byte[] buffer)
        {
            var result = new byte[buffer.Length / 2];
            for (int i = 0; i < buffer.Length / 4; i++)
            {
                // Scales by 32767 and truncates: 0.5f gives 16383, stored little-endian as 0xFF
                // then 0x3F.
                short sh16 = (short)(BitConverter.ToSingle(buffer, i * 4) * short.MaxValue);

                result[i * 2] = (byte)(sh16 & 0xff);
                result[i * 2 + 1] = (byte)(sh16 >> 8);
            }
            return result;
        }

        public static byte[] StereoToMono(byte[] input)
        {
            var output = new byte[input.Length / 2];
            int outputIndex = 0;
            for (int n = 0; n < input.Length; n += 4)
            {
                var leftChannel = BitConverter.ToInt16(input, n);
                var rightChannel = BitConverter.ToInt16(input, n + 2);
                // The sum is taken as int, so it cannot overflow before halving; left 100, right
                // 301 give 200.
                var outputSample = (short)((leftChannel + rightChannel) / 2);
                var outputBytes = BitConverter.GetBytes(outputSample);
                output[outputIndex++] = outputBytes[0];
                output[outputIndex++] = outputBytes[1];
            }

            return output;
        }
    }
}
