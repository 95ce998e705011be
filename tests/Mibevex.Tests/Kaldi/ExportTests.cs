using Mibevex.Kaldi;
using Mibevex.Kaldi.Export;

namespace Mibevex.Tests.Kaldi;

public class ExportTests
{
    [Fact]
    public void TxtJoinsTheBestHypothesisOfEachUtterance()
    {
        var writer = new StringWriter();
        using (IRecognitionExporter exporter = new ExportToTxt(writer))
        {
            exporter.Write(Utterance(0, 2, ("hej", 0.5, 0.4), ("med", 0.9, 0.4)));
            exporter.Write(Utterance(2, 1, ("dig", 2.2, 0.5)));
        }

        Assert.Equal("hej med dig ", writer.ToString());
    }

    [Fact]
    public void VttWritesOneCuePerUtterance()
    {
        var writer = new StringWriter();
        using (IRecognitionExporter exporter = new ExportToVtt(writer))
        {
            exporter.Write(Utterance(0, 1.2, ("hej", 0.5, 0.4), ("med", 0.9, 0.3)));
            exporter.Write(Utterance(3722.5, 2, ("dig", 3722.6, 0.5)));
        }

        var nl = Environment.NewLine;
        Assert.Equal(
            "WEBVTT" + nl + nl +
            "00:00:00.100 --> 00:00:01.200" + nl + "hej med" + nl + nl +
            "01:02:02.500 --> 01:02:04.500" + nl + "dig" + nl + nl,
            writer.ToString());
    }

    [Fact]
    public void TrsStartsALineAtATimedWordOnceTheLineHoldsTheMaximumNumberOfWords()
    {
        var writer = new StringWriter();
        using (IRecognitionExporter exporter = new ExportToTrs(writer, "lyd.wav", maximumWordsPerLine: 2))
        {
            exporter.Write(Utterance(0, 2, ("hej", 0.5, 0.4), ("med", 0.9, 0.4), ("dig", 1.3, 0.4)));
            exporter.Write(Utterance(2, 1.5, ("#", 2, 0.4), ("godt", 2.4, 0.4), ("nytår", 2.8, 0.5)));
        }

        Assert.Equal(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<!DOCTYPE Trans SYSTEM \"trans-14.dtd\">\n" +
            "<Trans version=\"1\" version_date=\"981211\" audio_filename=\"lyd.wav\">\n" +
            "<Speakers>\n<Speaker id=\"sp1\" name=\"speaker\"/>\n</Speakers>\n" +
            "<Episode>\n" +
            "<Section type=\"report\" startTime=\"0\" endTime=\"3.5\">\n" +
            "<Turn speaker=\"sp1\" startTime=\"0\" endTime=\"3.5\">\n" +
            "#\n<Sync time=\"0.5\"/>\nhej med" +
            "<Sync time=\"1.3\"/>\ndig" +
            "<Sync time=\"2\"/>\n# godt" +
            "<Sync time=\"2.8\"/>\nnytår" +
            "</Turn>\n</Section>\n</Episode>\n</Trans>\n",
            writer.ToString());
    }

    [Fact]
    public void TrsWithoutWordTimesWritesOneLinePerUtterance()
    {
        var writer = new StringWriter();
        using (IRecognitionExporter exporter = new ExportToTrs(writer, "lyd.wav"))
        {
            exporter.Write(Utterance(0, 2, ("hej", 0, 0), ("med", 0, 0)));
            exporter.Write(Utterance(2.5, 1, ("dig", 2.5, 0)));
        }

        Assert.EndsWith(
            "<Section type=\"report\" startTime=\"0\" endTime=\"3.5\">\n" +
            "<Turn speaker=\"sp1\" startTime=\"0\" endTime=\"3.5\">\n" +
            "hej med<Sync time=\"2.5\"/>\ndig" +
            "</Turn>\n</Section>\n</Episode>\n</Trans>\n",
            writer.ToString());
    }

    [Fact]
    public void TrsEscapesTheAudioFileNameAndOpensTheFirstLineAtAWordAtZero()
    {
        var writer = new StringWriter();
        using (IRecognitionExporter exporter = new ExportToTrs(writer, "Tom & \"Jerry\".wav"))
        {
            exporter.Write(Utterance(0, 1, ("hej", 0, 0.4), ("med", 0.5, 0.4)));
        }

        Assert.Contains("audio_filename=\"Tom &amp; &quot;Jerry&quot;.wav\">", writer.ToString());
        Assert.EndsWith(
            "<Turn speaker=\"sp1\" startTime=\"0\" endTime=\"1\">\n" +
            "hej<Sync time=\"0.5\"/>\nmed" +
            "</Turn>\n</Section>\n</Episode>\n</Trans>\n",
            writer.ToString());
    }

    private static UtteranceRecognition Utterance(double startSeconds, double lengthSeconds, params (string Text, double Start, double Length)[] words)
    {
        return new UtteranceRecognition
        {
            StartTime = TimeSpan.FromSeconds(startSeconds),
            NBestResults = new[]
            {
                new NBestResult
                {
                    Length = TimeSpan.FromSeconds(lengthSeconds),
                    Words = words.Select(w => new Word { Orthography = w.Text, StartTime = TimeSpan.FromSeconds(w.Start), Length = TimeSpan.FromSeconds(w.Length), Confidence = 1 }).ToArray(),
                    Phones = Array.Empty<Phone>()
                }
            }
        };
    }
}
