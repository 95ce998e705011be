using System.IO;
using NAudio.Wave;

namespace Mibevex.AudioIn
{
  /// <summary>
  /// Converts an MP3 to WAV and totals MP3 frame durations.
  /// </summary>
  public class LengthOfMp3
  {
    public static void Mp3ToWav(string mp3File, string outputFile)
    {
      using (Mp3FileReader reader = new Mp3FileReader(mp3File))
      {
        WaveFileWriter.CreateWaveFile(outputFile, reader);
      }
    }

    /// <summary>
    /// The reader consumes inputStream while copying, and the stream is rewound afterwards. The
    /// frame loop then starts where the stream was when this method was called.
    /// </summary>
    public double CalculateLength(Stream inputStream)
    {
      long startPosition = inputStream.Position;
      string tempWav = Path.GetTempFileName();
      try
      {
        using (Mp3FileReader reader = new Mp3FileReader(inputStream))
        {
          using (WaveFileWriter writer = new WaveFileWriter(tempWav, reader.WaveFormat))
          {
            reader.CopyTo(writer);
          }
        }
      }
      finally
      {
        File.Delete(tempWav);
      }
      inputStream.Position = startPosition;

      double totalTimeInMilliseconds = 0;
      Mp3Frame frame;
      //Go through all the frames and add the length of each frame
      //to get the total length of the sound file in Milliseconds
      for (frame = Mp3Frame.LoadFromStream(inputStream, false); frame != null; frame = Mp3Frame.LoadFromStream(inputStream, false))
      {
        double frameLength = ((double)frame.SampleCount / frame.SampleRate) * 1000;
        totalTimeInMilliseconds += frameLength;
      }

      return totalTimeInMilliseconds;
    }
  }
}
