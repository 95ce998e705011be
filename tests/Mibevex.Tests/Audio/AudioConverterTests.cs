using Mibevex.AudioIn;
using Microsoft.Extensions.Logging.Abstractions;
using NAudio.Wave;

namespace Mibevex.Tests.Audio;

public class AudioConverterTests
{
    [Fact]
    public void AStereoWavIsResampledToTheRecognitionFormatInTheTempFile()
    {
        string file = Path.Combine(Path.GetTempPath(), $"converter-in-{Guid.NewGuid()}.wav");
        string tempFile = Path.Combine(Path.GetTempPath(), $"converter-out-{Guid.NewGuid()}.wav");
        byte[] audio = TestAudio.Tone(44100, 0.5, channels: 2);
        using (var writer = new WaveFileWriter(file, new WaveFormat(44100, 16, 2)))
        {
            writer.Write(audio, 0, audio.Length);
        }

        try
        {
            using (var reader = AudioConverter.GetWavStream(file, true, tempFile, NullLogger.Instance))
            {
                Assert.Equal(new WaveFormat(16000, 16, 1), reader.WaveFormat);
                Assert.InRange(reader.TotalTime.TotalMilliseconds, 480, 520);
            }
            Assert.True(File.Exists(tempFile));
        }
        finally
        {
            File.Delete(file);
            File.Delete(tempFile);
        }
    }

    [Fact]
    public void AWavAlreadyInTheRecognitionFormatIsReadWhereItIs()
    {
        string file = Path.Combine(Path.GetTempPath(), $"converter-in-{Guid.NewGuid()}.wav");
        string tempFile = Path.Combine(Path.GetTempPath(), $"converter-out-{Guid.NewGuid()}.wav");
        byte[] audio = TestAudio.Tone(16000, 0.25);
        using (var writer = new WaveFileWriter(file, new WaveFormat(16000, 16, 1)))
        {
            writer.Write(audio, 0, audio.Length);
        }

        try
        {
            using (var reader = AudioConverter.GetWavStream(file, true, tempFile, NullLogger.Instance))
            {
                var data = new byte[reader.Length];
                Assert.Equal(audio.Length, reader.Read(data, 0, data.Length));
                Assert.Equal(audio, data);
            }
            Assert.False(File.Exists(tempFile));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
