using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Tests.PostProcessing;

public class RecognitionResultTests
{
    private static RecognitionResult Recognition(double start, double length, string text) => new()
    {
        SegmentStart = start,
        SegmentLength = length,
        Result = new Result { Final = true, Hypotheses = [new Hypothesis { ProcessedTranscript = text }] }
    };

    [Fact]
    public void VttExportWritesCuesWithLineBreakMarkers()
    {
        string vtt = new VttExport().ExportVtt([Recognition(1.5, 2.25, "Hej.\n\nNy linje"), Recognition(3661, 1, "a\nb")]);

        string nl = Environment.NewLine;
        Assert.Equal($"WEBVTT{nl}{nl}00:00:01.500 --> 00:00:03.750{nl}Hej.@nyt_afsnit#Ny linje{nl}{nl}01:01:01.000 --> 01:01:02.000{nl}a@ny_linje#b{nl}{nl}", vtt);
    }

    [Fact]
    public void AddSilenceAreasAsWordsSplitsWordsAndFillsGaps()
    {
        var hypothesis = new Hypothesis
        {
            Words =
            [
                new Word { Orthography = "hej", StartTime = 0.5, Length = 1.0 },
                new Word { Orthography = "med", StartTime = 2.0, Length = 0.5 },
            ],
            Phones =
            [
                new Phone { Orthography = "h", StartTime = 0.5, Length = 0.25 },
                new Phone { Orthography = "SIL", StartTime = 1.25, Length = 0.5 },
                new Phone { Orthography = "SIL", StartTime = 1.75, Length = 0.5 },
            ]
        };

        new[] { hypothesis }.AddSilenceAreasAsWords("<sil>");

        // "hej" loses its tail to the first silence, "med" its head to the second, and the gap
        // between them joins the two into one silence word.
        var words = hypothesis.Words.Select(w => (w.Orthography, w.StartTime, w.Length)).ToList();
        Assert.Equal([("<sil>", 0.0, 0.5), ("hej", 0.5, 0.75), ("<sil>", 1.25, 1.0), ("med", 2.25, 0.25)], words);
    }
}
