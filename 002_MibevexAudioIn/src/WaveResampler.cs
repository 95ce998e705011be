using NAudio.Wave;
using System.IO;

namespace Mibevex.AudioIn
{
  public class WaveResampler
  {
    /// <summary>
    /// Resamples PCM with Media Foundation, so it needs Windows with Media Foundation available. If
    /// the formats are equal, the same array instance is returned and nothing is copied.
    /// </summary>
    public static byte[] ResampleAudio(byte[] rawAudio, int inputSamplesPerSec, int inputBitsPerSample, int inputChannels, int outputSamplesPerSec, int outputBitsPerSample, int outputChannels)
    {
      // If not resampling, return raw audio.
      if (inputSamplesPerSec == outputSamplesPerSec &&
          inputBitsPerSample == outputBitsPerSample && 
          inputChannels == outputChannels)
      {
        return rawAudio;
      }

      // Define the input WAVE format for the raw audio.
      WaveFormat inFormat = new WaveFormat(inputSamplesPerSec, inputBitsPerSample, inputChannels);

      // Define the output WAVE format.
      WaveFormat outFormat = new WaveFormat(outputSamplesPerSec, outputBitsPerSample, outputChannels);

      // Create a RawSourceWaveStream for the raw audio.
      using (var rawStream = new MemoryStream(rawAudio))
      using (var rawSource = new RawSourceWaveStream(rawStream, inFormat))

      // Create a memory stream to store the resampled output.
      using (var resampledStream = new MemoryStream())
      using (var resampler = new MediaFoundationResampler(rawSource, outFormat))
      {
        // 60 is the highest quality setting.
        resampler.ResamplerQuality = 60; // Set the resampling quality (0-60)

        // Read from the resampler and write the resampled data to the memory stream.
        byte[] buffer = new byte[1024];
        int bytes;
        do
        {
          // A read of 0 means the input is used up, and the loop ends after writing 0 bytes.
          bytes = resampler.Read(buffer);
          resampledStream.Write(buffer, 0, bytes);
        } while (bytes != 0);

        return resampledStream.ToArray();
      }
    }

  }
}
