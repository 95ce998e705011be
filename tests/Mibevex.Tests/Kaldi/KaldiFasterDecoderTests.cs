using System.Text;
using Mibevex.Kaldi;

namespace Mibevex.Tests.Kaldi;

// Decodes through the native library; on Linux that is the stand-in in stubs/kaldi-mibevex, which
// makes one word of each voiced stretch, picked from words.txt by its pitch (100 Hz the first word,
// 200 Hz the second, ...), with an endpoint after 0.5 s of silence.
public sealed class KaldiFasterDecoderTests : IDisposable
{
    private const int SampleFrequency = 16000;
    private readonly string modelFolder = Path.Combine(Path.GetTempPath(), "kaldi-model-" + Guid.NewGuid());

    public KaldiFasterDecoderTests()
    {
        Directory.CreateDirectory(Path.Combine(modelFolder, "conf"));
        File.WriteAllText(Path.Combine(modelFolder, "worker_config.yaml"),
            "id: 3f2a8a4e-6c1d-4b7e-9a55-0c6f1d2e7b90\n" +
            "friendly-name: Test model\n" +
            "decoder:\n" +
            "  model: final.mdl\n" +
            "  fst: HCLG.fst\n" +
            "  word-syms: words.txt\n" +
            "  mfcc-config: conf/mfcc.conf\n" +
            "  ivector-extraction-config: conf/ivector_extractor.conf\n" +
            "  endpoint:\n" +
            "    rule2:\n" +
            "      min-trailing-silence: 0.5\n");
        File.WriteAllBytes(Path.Combine(modelFolder, "final.mdl"), new byte[16]);
        File.WriteAllBytes(Path.Combine(modelFolder, "HCLG.fst"), new byte[16]);
        File.WriteAllText(Path.Combine(modelFolder, "words.txt"), "<eps> 0\n!SIL 1\nhej 2\nmed 3\ndig 4\n#0 5\n");
        File.WriteAllText(Path.Combine(modelFolder, "conf", "mfcc.conf"), "--use-energy=false\n");
        File.WriteAllText(Path.Combine(modelFolder, "conf", "splice.conf"), "--left-context=3\n");
        File.WriteAllText(Path.Combine(modelFolder, "conf", "ivector_extractor.conf"), "--splice-config=splice.conf\n");
    }

    public void Dispose()
    {
        Directory.Delete(modelFolder, recursive: true);
    }

    [Fact]
    public async Task GeneratedSpeechGivesPartialAndFinalWordsWithTimes()
    {
        using var factory = KaldiFasterDecoderFactory.Create(modelFolder, SampleFrequency);
        var decoder = factory.CreateDecoder();
        var partials = new List<PartialUtteranceRecognition>();
        var finals = new List<UtteranceRecognition>();
        var closed = new TaskCompletionSource();
        decoder.OnPartialUtteranceRecognition += (_, partial) => partials.Add(partial);
        decoder.OnUtteranceRecognition += (_, final) => finals.Add(final);
        decoder.OnClosed += (_, _) => closed.TrySetResult();

        // "med dig", 0.8 s of silence (an endpoint), then "hej" until the end of the audio.
        decoder.Advance(Pcm((0.3, 0), (0.4, 200), (0.3, 0), (0.4, 300), (0.8, 0), (0.4, 100), (0.2, 0)));
        decoder.EndOfAudio();

        await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.True(decoder.IsClosed);
        Assert.Equal("3f2a8a4e-6c1d-4b7e-9a55-0c6f1d2e7b90", factory.ModelId.ToString());
        Assert.Equal(new[] { "<eps>", "!SIL", "hej", "med", "dig", "#0" }, factory.LanguageModel.Words);

        Assert.Equal(new[] { "med dig", "hej" }, finals.Select(f => f.GetBestSentence()));
        var words = finals.SelectMany(f => f.NBestResults[0].Words).ToArray();
        Assert.Equal(new long[] { 3, 4, 2 }, words.Select(w => w.Id));
        Assert.Equal(new[] { 300, 1000, 2200 }, words.Select(w => (int)w.StartTime.TotalMilliseconds));
        Assert.All(words, w => Assert.Equal(400, (int)w.Length.TotalMilliseconds));
        // The second utterance starts where the first one's words end; the silence after them is
        // decoded again as its start.
        Assert.Equal(new[] { 0, 1400 }, finals.Select(f => (int)f.StartTime.TotalMilliseconds));

        var partialSentences = partials.Select(p => p.GetSentence()).ToList();
        Assert.Contains("med", partialSentences);
        Assert.Contains("med dig", partialSentences);
        Assert.True(partialSentences.IndexOf("med") < partialSentences.IndexOf("med dig"));
        Assert.Equal(TimeSpan.FromSeconds(1.4), partials.Last().StartTime);
    }

    [Fact]
    public async Task OverridesReplaceTheModelFolderSettings()
    {
        var overrides = new Dictionary<object, object>
        {
            ["endpoint"] = new Dictionary<object, object> { ["rule2"] = new Dictionary<object, object> { ["min-trailing-silence"] = 0.2 } }
        };
        using var factory = KaldiFasterDecoderFactory.Create(modelFolder, SampleFrequency, overrides);
        var decoder = factory.CreateDecoder();
        var finals = new List<UtteranceRecognition>();
        var closed = new TaskCompletionSource();
        decoder.OnUtteranceRecognition += (_, final) => finals.Add(final);
        decoder.OnClosed += (_, _) => closed.TrySetResult();

        decoder.Advance(Pcm((0.3, 0), (0.4, 200), (0.3, 0), (0.4, 300), (0.3, 0)));
        decoder.EndOfAudio();

        await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(new[] { "med", "dig" }, finals.Select(f => f.GetBestSentence()));
        Assert.Equal(1000, (int)finals[1].NBestResults[0].Words[0].StartTime.TotalMilliseconds);
    }

    [Fact]
    public async Task EndOfAudioWithoutAudioClosesWithoutResult()
    {
        using var factory = KaldiFasterDecoderFactory.Create(modelFolder, SampleFrequency);
        var decoder = factory.CreateDecoder();
        var results = 0;
        var closed = new TaskCompletionSource();
        decoder.OnUtteranceRecognition += (_, _) => results++;
        decoder.OnClosed += (_, _) => closed.TrySetResult();

        decoder.EndOfAudio();

        await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0, results);
    }

    [Fact]
    public void ModelFolderWithoutWordSymbolsIsRefused()
    {
        var configFile = Path.Combine(modelFolder, "worker_config.yaml");
        File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("  word-syms: words.txt\n", ""));

        var exception = Assert.Throws<MissingFieldException>(() => KaldiFasterDecoderFactory.Create(modelFolder, SampleFrequency));
        Assert.Contains("'word-syms'", exception.Message);
    }

    /// <summary>
    /// 16-bit little-endian mono PCM: each part is a sine of the given frequency, or silence for 0.
    /// </summary>
    private static byte[] Pcm(params (double Seconds, double Frequency)[] parts)
    {
        var samples = new List<short>();
        foreach (var (seconds, frequency) in parts)
        {
            var count = (int)Math.Round(seconds * SampleFrequency);
            for (var i = 0; i < count; i++)
            {
                samples.Add(frequency == 0 ? (short)0 : (short)(8000 * Math.Sin(2 * Math.PI * frequency * i / SampleFrequency)));
            }
        }

        var bytes = new byte[samples.Count * 2];
        for (var i = 0; i < samples.Count; i++)
        {
            BitConverter.TryWriteBytes(bytes.AsSpan(i * 2), samples[i]);
        }

        return bytes;
    }
}
