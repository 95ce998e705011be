using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.LocalService;
using Mibevex.SunWin.Logic.OnlineService;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Mibevex.Tests.Recognition;

/// <summary>
/// Writes a local model folder with the files RecognizerModelFilesReader requires and a
/// worker_config.yaml the Kaldi decoder factory reads. With the native stand-in (see
/// tests/Mibevex.Tests/Kaldi) a voiced stretch at 100 Hz is the first of the model's words ("hej"
/// unless others are given), 200 Hz the second ("med"), 300 Hz the third ("dig") and so on, and
/// 0.5 s of silence ends an utterance.
/// </summary>
internal static class TestModel
{
    public static readonly string[] Files =
    [
        "words.txt",
        "mfcc_hires.conf",
        "ivector_extractor.conf",
        "HCLG.fst",
        "final.mdl",
        "ivector_extractor/final.dubm",
        "ivector_extractor/final.ie",
        "ivector_extractor/final.mat",
        "ivector_extractor/global_cmvn.stats",
        "ivector_extractor/online_cmvn.conf",
        "ivector_extractor/splice.conf",
    ];

    public static string Write(string folder, Guid id, string friendlyName, params string[] words)
    {
        if (words.Length == 0)
        {
            words = ["hej", "med", "dig"];
        }
        Directory.CreateDirectory(Path.Combine(folder, "ivector_extractor"));
        foreach (var file in Files)
        {
            File.WriteAllBytes(Path.Combine(folder, file), new byte[16]);
        }
        File.WriteAllLines(Path.Combine(folder, "words.txt"), ["<eps> 0", "!SIL 1", .. words.Select((word, i) => $"{word} {i + 2}"), $"#0 {words.Length + 2}"]);
        File.WriteAllText(Path.Combine(folder, "mfcc_hires.conf"), "--use-energy=false\n");
        File.WriteAllText(Path.Combine(folder, "ivector_extractor", "splice.conf"), "--left-context=3\n");
        File.WriteAllText(Path.Combine(folder, "ivector_extractor.conf"), "--splice-config=ivector_extractor/splice.conf\n");
        File.WriteAllText(Path.Combine(folder, "worker_config.yaml"),
            $"id: {id}\n" +
            $"friendly-name: {friendlyName}\n" +
            "tag: test\n" +
            "decoder:\n" +
            "  model: final.mdl\n" +
            "  fst: HCLG.fst\n" +
            "  word-syms: words.txt\n" +
            "  mfcc-config: mfcc_hires.conf\n" +
            "  ivector-extraction-config: ivector_extractor.conf\n");
        return folder;
    }

    /// <summary>
    /// The model manager of an offline user (the online client is not logged in, so it lists no
    /// models): local models only, decoder.json read from the application's ExeDirectory.
    /// </summary>
    public static RecognizerModelManager CreateModelManager(ApplicationInformation applicationInformation, StoredUserSettings storedUserSettings)
    {
        var settings = new LocalRecognizerSettings();
        var onlineClient = new OnlineClient(null!, null!, null!, null!, null!, new StoredUserSettings(), new ManualAuthenticationTokenService(), null!, null!, null!, NullLogger<OnlineClient>.Instance);
        return new RecognizerModelManager(new LocalClient(applicationInformation, settings, NullLogger<LocalClient>.Instance), onlineClient,
            storedUserSettings, applicationInformation, null!, settings, NullLogger<RecognizerModelManager>.Instance);
    }

    /// <summary>
    /// 16 kHz 16-bit mono PCM: (seconds, Hz) parts, 0 Hz is silence.
    /// </summary>
    public static byte[] Pcm(params (double Seconds, double Frequency)[] parts)
    {
        var samples = new List<short>();
        foreach (var (seconds, frequency) in parts)
        {
            int count = (int)(seconds * 16000);
            for (int i = 0; i < count; i++)
            {
                samples.Add(frequency == 0 ? (short)0 : (short)(8000 * Math.Sin(2 * Math.PI * frequency * i / 16000)));
            }
        }
        var bytes = new byte[samples.Count * 2];
        Buffer.BlockCopy(samples.ToArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }
}
