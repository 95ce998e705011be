using Mibevex.AudioIn.Silence_Detection;

namespace Mibevex.Tests.Audio;

public class SilenceDetectionFilterTests
{
    [Fact]
    public void FlagsSilenceThenToneThenSilenceAndZeroesTheSilentAudio()
    {
        var filter = new SilenceDetectionFilter(16000, 250, 30);
        var changes = new List<bool>();
        filter.InSilenceChanged += inSilence => changes.Add(inSilence);
        byte[] silence = TestAudio.Silence(16000, 1);
        byte[] tone = TestAudio.Tone(16000, 1);

        var output = new List<byte>();
        foreach (var part in new[] { silence, tone, silence })
        {
            for (int offset = 0; offset < part.Length; offset += 1024)
            {
                output.AddRange(filter.FilterAudio(part.AsSpan(offset, Math.Min(1024, part.Length - offset)).ToArray()));
            }
        }

        Assert.Equal(new[] { true, false, true }, changes);
        Assert.True(filter.IsInSilence());
        // The whole tone passes through, while the newest slots of the trailing silence are held
        // back.
        Assert.Equal(tone.Count(b => b != 0), output.Count(b => b != 0));
        Assert.True(output.Count < 2 * silence.Length + tone.Length);
    }

    [Fact]
    public void WithADecibelListenerTheThresholdFollowsTheMeasuredLevel()
    {
        var filter = new SilenceDetectionFilter(16000, 250, 30);
        var decibels = new List<double>();
        filter.DecibelUpdate += (_, db) => decibels.Add(db);

        filter.FilterAudio(TestAudio.Tone(16000, 0.1));

        double db = Assert.Single(decibels);
        Assert.InRange(db, 76, 77);
        // One step of the moving average over 35: 30 - 30/35 + db/35.
        Assert.Equal(30 - 30 / 35.0 + db / 35, filter.SilenceThreashold, 6);
    }

    [Fact]
    public void AnUnsupportedSampleRateIsRefused()
    {
        Assert.ThrowsAny<Exception>(() => new SilenceDetectionFilter(12345, 250, 30));
    }
}
