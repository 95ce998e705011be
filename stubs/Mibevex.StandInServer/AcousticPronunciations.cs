// Stand-in for the recognizer's acoustic pronunciations (see StandInServer.cs): the audio
// triggers stored in the user's speech commands are compared with each voiced stretch by the
// shape of their energy envelopes; a close match is reported as the trigger's word, the way
// the client's RecognitionToActionParser expects it.

using Mibevex.Sun.Shared.SpeechCommands;
using Newtonsoft.Json.Linq;

namespace Mibevex.StandInServer;

public record AcousticPronunciation(string Id, string TriggerText, string OriginalOrthography, double[] Envelope);

public static class AcousticPronunciations
{
    /// <summary>
    /// Reads the audio triggers of the enabled commands in the given collections (JSON of
    /// SpeechCommandFileContainer). Collections or triggers that don't parse are skipped.
    /// </summary>
    public static List<AcousticPronunciation> Read(IEnumerable<string> collectionsJson, StandInOptions options)
    {
        var found = new List<AcousticPronunciation>();
        foreach (var json in collectionsJson)
        {
            List<SpeechCommand> commands;
            try
            {
                commands = ReadSpeechCommands(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                continue;
            }
            var names = new Dictionary<string, string>();
            foreach (var command in commands)
            {
                foreach (var trigger in command.Triggers)
                {
                    if (AcousticPronunciationTrigger.TryGetAudio(trigger, out var audio))
                    {
                        names[audio!.Id.ToString()] = command.Name;
                    }
                }
            }
            foreach (var file in new SpeechCommandsCollection(commands, "").GetAcousticPronunciationAudioFiles())
            {
                if (!TryReadWave(file.AudioFile, out var pcm, out var sampleRate, out var channels))
                {
                    continue;
                }
                var segmenter = new VoicedSegmenter(sampleRate, channels, options);
                segmenter.Add(pcm);
                var voiced = segmenter.Flush().Where(x => x.Final).MaxBy(x => x.Length);
                if (voiced != null)
                {
                    found.Add(new AcousticPronunciation(file.Id, file.Text, names.GetValueOrDefault(file.Id, ""), VoicedSegmenter.Envelope(voiced.Pcm, sampleRate, channels, options.FrameLength)));
                }
            }
        }
        return found;
    }

    /// <summary>The commands of a container; their actions are left out (the server has no use for them).</summary>
    public static List<SpeechCommand> ReadSpeechCommands(string json)
    {
        var root = JObject.Parse(json);
        var commands = new List<SpeechCommand>();
        foreach (var item in root["SpeechCommands"] as JArray ?? [])
        {
            if (item is JObject command)
            {
                command.Remove("Actions");
                commands.Add(command.ToObject<SpeechCommand>()!);
            }
        }
        return commands;
    }

    /// <summary>The pronunciation whose envelope is closest to the stretch's, if it is close enough.</summary>
    public static (AcousticPronunciation Pronunciation, double Similarity)? Match(double[] envelope, IEnumerable<AcousticPronunciation> pronunciations, double minimum)
    {
        (AcousticPronunciation, double)? best = null;
        foreach (var pronunciation in pronunciations)
        {
            var similarity = Similarity(envelope, pronunciation.Envelope);
            if (similarity >= minimum && (best is null || similarity > best.Value.Item2))
            {
                best = (pronunciation, similarity);
            }
        }
        return best;
    }

    /// <summary>
    /// Correlation of two envelopes after stretching the second to the length of the first; 0
    /// when their lengths differ by more than a quarter or either is flat.
    /// </summary>
    public static double Similarity(double[] a, double[] b)
    {
        if (a.Length < 2 || b.Length < 2 || Math.Abs(a.Length - b.Length) > Math.Max(a.Length, b.Length) / 4.0)
        {
            return 0;
        }
        var stretched = new double[a.Length];
        for (var i = 0; i < a.Length; i++)
        {
            var position = (double)i * (b.Length - 1) / (a.Length - 1);
            var low = (int)Math.Floor(position);
            var high = Math.Min(b.Length - 1, low + 1);
            stretched[i] = b[low] + (b[high] - b[low]) * (position - low);
        }
        double meanA = a.Average(), meanB = stretched.Average();
        double covariance = 0, varianceA = 0, varianceB = 0;
        for (var i = 0; i < a.Length; i++)
        {
            covariance += (a[i] - meanA) * (stretched[i] - meanB);
            varianceA += (a[i] - meanA) * (a[i] - meanA);
            varianceB += (stretched[i] - meanB) * (stretched[i] - meanB);
        }
        return varianceA == 0 || varianceB == 0 ? 0 : covariance / Math.Sqrt(varianceA * varianceB);
    }

    /// <summary>Reads a 16-bit PCM WAV file (RIFF with "fmt " and "data" chunks).</summary>
    public static bool TryReadWave(byte[] wave, out byte[] pcm, out int sampleRate, out int channels)
    {
        pcm = [];
        sampleRate = 0;
        channels = 0;
        if (wave.Length < 12 || System.Text.Encoding.ASCII.GetString(wave, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(wave, 8, 4) != "WAVE")
        {
            return false;
        }
        var bitsPerSample = 0;
        var position = 12;
        while (position + 8 <= wave.Length)
        {
            var id = System.Text.Encoding.ASCII.GetString(wave, position, 4);
            var size = BitConverter.ToInt32(wave, position + 4);
            var body = position + 8;
            if (size < 0 || body + size > wave.Length)
            {
                size = wave.Length - body;
            }
            if (id == "fmt " && size >= 16)
            {
                channels = BitConverter.ToInt16(wave, body + 2);
                sampleRate = BitConverter.ToInt32(wave, body + 4);
                bitsPerSample = BitConverter.ToInt16(wave, body + 14);
            }
            else if (id == "data")
            {
                pcm = wave.AsSpan(body, size).ToArray();
            }
            position = body + size + (size & 1);
        }
        return bitsPerSample == 16 && channels > 0 && sampleRate > 0 && pcm.Length > 0;
    }
}
