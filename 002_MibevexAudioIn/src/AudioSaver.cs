/*
 * Writes raw PCM audio to disk as a WAV file or as an MP3 encoded with LAME, using the sample
 * rate, bit depth and channel count given by the caller.
 */
using System.IO;

using NAudio.Lame;
using NAudio.Wave;

namespace Mibevex.AudioIn
{
    public class AudioSaver
    {
        public static void SaveToStorage(string file, byte[] rawAudio, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            var stream = new MemoryStream(rawAudio);
            SaveToStorage(file, stream, SamplesPerSec, BitsPerSample, Channels);
        }

        public static void SaveToStorage(string file, Stream RawAudioStream, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            var waveFormat = new WaveFormat(SamplesPerSec, BitsPerSample, Channels);
            var rawSourceStream = new RawSourceWaveStream(RawAudioStream, waveFormat);
            // Reads the whole stream from its current position and writes a WAV header plus data.
            WaveFileWriter.CreateWaveFile(file, rawSourceStream);
            rawSourceStream.Dispose();
        }

        public static void SaveAsMp3(string file, byte[] rawAudio, int SamplesPerSec, int BitsPerSample, int Channels)
        {
            var waveFormat = new WaveFormat(SamplesPerSec, BitsPerSample, Channels);
            Stream mp3Stream = new LameMP3FileWriter(file, waveFormat, LAMEPreset.STANDARD);
            mp3Stream.Write(rawAudio, 0, rawAudio.Length);
            mp3Stream.Flush();
            // Disposing the writer finishes encoding and closes the file.
            mp3Stream.Dispose();
        }
    }
}
