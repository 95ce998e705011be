namespace Mibevex.Tests.Audio;

/// <summary>
/// 16-bit little-endian PCM made in the tests.
/// </summary>
internal static class TestAudio
{
    public static byte[] Silence(int sampleRate, double seconds, int channels = 1)
    {
        return new byte[(int)(sampleRate * seconds) * channels * 2];
    }

    public static byte[] Tone(int sampleRate, double seconds, double frequency = 1000, short amplitude = 10000, int channels = 1)
    {
        int frames = (int)(sampleRate * seconds);
        var audio = new byte[frames * channels * 2];
        for (int i = 0; i < frames; i++)
        {
            short sample = (short)(amplitude * Math.Sin(2 * Math.PI * frequency * i / sampleRate));
            for (int channel = 0; channel < channels; channel++)
            {
                BitConverter.TryWriteBytes(audio.AsSpan((i * channels + channel) * 2), sample);
            }
        }
        return audio;
    }

    public static byte[] Concat(params byte[][] parts)
    {
        return parts.SelectMany(part => part).ToArray();
    }
}
