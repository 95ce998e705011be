using Mibevex.AudioIn;
using NAudio.Wave;

namespace Mibevex.Tests.Audio;

public class AudioSaverTests
{
    [Fact]
    public void AudioSaverAndAudioOutWriteWavFilesThatReadBack()
    {
        string saverFile = Path.Combine(Path.GetTempPath(), $"audio-saver-{Guid.NewGuid()}.wav");
        string audioOutFile = Path.Combine(Path.GetTempPath(), $"audio-out-{Guid.NewGuid()}.wav");
        byte[] mono = TestAudio.Tone(16000, 0.25);
        byte[] stereo = TestAudio.Tone(8000, 0.25, channels: 2);
        try
        {
            AudioSaver.SaveToStorage(saverFile, mono, 16000, 16, 1);
            new AudioOut().SaveSound(stereo, 8000, 16, 2, audioOutFile);

            AssertWav(saverFile, new WaveFormat(16000, 16, 1), mono);
            AssertWav(audioOutFile, new WaveFormat(8000, 16, 2), stereo);
        }
        finally
        {
            File.Delete(saverFile);
            File.Delete(audioOutFile);
        }
    }

    private static void AssertWav(string file, WaveFormat format, byte[] expected)
    {
        using var reader = new WaveFileReader(file);
        Assert.Equal(format, reader.WaveFormat);
        var data = new byte[reader.Length];
        Assert.Equal(expected.Length, reader.Read(data, 0, data.Length));
        Assert.Equal(expected, data);
    }
}
