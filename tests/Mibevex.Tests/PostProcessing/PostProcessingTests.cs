using Mibevex.Sun.Shared.DanishBuiltInPostProcess.Number;
using Mibevex.Sun.Shared.DanishBuiltInPostProcess.OrdinalNumberNormalization;

namespace Mibevex.Tests.PostProcessing;

/// <summary>
/// Runs on the data files 008 ships in Resources/ beside its assembly.
/// </summary>
public class PostProcessingTests
{
    private static Mibevex.Sun.Shared.DanishBuiltInPostProcess.PostProcessing Create() =>
        new(false, true, true, false, false, false, new Dictionary<string, string>(), new List<string>());

    [Fact]
    public void NormalizeTextWritesNumbersOrdinalDateMeasurementAndTags()
    {
        string text = Create().NormalizeText("vi ses den tredje maj @punktum# prisen er to hundrede og femogtyve tusind kroner for firs kilo @komma# ikke @en_halv# @nyt_afsnit# tak");

        Assert.Equal("vi ses den 3. maj. Prisen er 225.000 kr. for 80 kg, ikke ½\n\nTak", text);
    }

    [Theory]
    [InlineData("jeg vil cykle 5 km", "jeg vil cykle 5 km")]
    [InlineData("1.000.000 kroner", "1.000.000 kr.")]
    [InlineData("mellem 25 og femte maj", "mellem 25 og 5. maj")]
    [InlineData("klokken 8.30", "kl. 8.30")]
    public void NumbersAreNotTakenForATimeAThousandOrOneJoinedNumber(string spoken, string written)
    {
        Assert.Equal(written, Create().NormalizeText(spoken));
    }

    [Fact]
    public void OnlyTheThousandIsMultipliedAsAThousandsGroup()
    {
        Assert.Equal("12 2024", NumberMath.GetThousands("12 2024"));
    }

    [Fact]
    public void CapitalisedOrdinalAfterSentenceEndBecomesADate()
    {
        Assert.Equal("hej. 3. maj", Create().NormalizeText("hej @punktum# tredje maj"));
        Assert.Equal("den 101. gang", OrdinalHandler.Process("den hundrede og Første gang"));
    }
}
