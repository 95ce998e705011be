using Mibevex.AudioIn;
using Mibevex.AudioIn.Filters.SkypeFx;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Mibevex.Tests.Audio;

public class EffectStreamTests
{
    [Fact]
    public void ADelayWithOnlyTheWetSignalShiftsTheSamplesItPasses()
    {
        var input = Samples(TestAudio.Tone(16000, 0.1));
        var stream = new EffectStream(new RawSourceWaveStream(new MemoryStream(TestAudio.Tone(16000, 0.1)), new WaveFormat(16000, 16, 1)).ToSampleProvider());
        var delay = new Delay();
        stream.AddEffect(delay);
        delay.Sliders[0].Value = 10f; // delay (ms)
        delay.Sliders[1].Value = -120f; // no feedback
        delay.Sliders[2].Value = 0f; // wet at full level
        delay.Sliders[3].Value = -120f; // no dry signal
        delay.Slider();

        var output = new float[input.Length];
        Assert.Equal(input.Length, stream.Read(output));

        // 10 ms at 16 kHz is 160 samples.
        Assert.All(output.Take(160), sample => Assert.Equal(0f, sample));
        for (int i = 160; i < output.Length; i++)
        {
            Assert.Equal(input[i - 160], output[i], 5);
        }
    }

    [Fact]
    public void SuperPitchDoublesTheFrequencyAtRatioTwo()
    {
        var source = new SignalGenerator(16000, 1) { Frequency = 200, Gain = 0.5, Type = SignalGeneratorType.Sin };
        var stream = new EffectStream(source);
        var pitch = new SuperPitch();
        stream.AddEffect(pitch);
        pitch.Sliders[0].Value = 2f;
        pitch.Slider();

        var output = new float[16000];
        stream.Read(output);

        // A 200 Hz sine crosses zero upwards 200 times a second; skip the first window.
        int crossings = 0;
        for (int i = 1600; i < output.Length; i++)
        {
            if (output[i - 1] < 0 && output[i] >= 0)
            {
                crossings++;
            }
        }
        Assert.InRange(crossings / 0.9, 360, 440);
    }

    [Fact]
    public void TheRobotFilterEndsWithItsSourceAndWritesChangedAudio()
    {
        string file = Path.Combine(Path.GetTempPath(), $"robot-{Guid.NewGuid()}.wav");
        byte[] audio = TestAudio.Tone(16000, 0.25, frequency: 300);
        try
        {
            new AudioOut().SaveRobotFilter2Sound(audio, 16000, 16, 1, file);

            // The effects give float samples, one for each sample of the source.
            using var reader = new WaveFileReader(file);
            var input = Samples(audio);
            var output = new float[input.Length + 1];
            Assert.Equal(input.Length, reader.ToSampleProvider().Read(output));
            Assert.True(input.Zip(output).Count(pair => Math.Abs(pair.First - pair.Second) > 0.01) > input.Length / 2);
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static float[] Samples(byte[] pcm)
    {
        var samples = new float[pcm.Length / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = BitConverter.ToInt16(pcm, i * 2) / 32768f;
        }
        return samples;
    }
}
