using Mibevex.Sun.Shared.DanishBuiltInPostProcess;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Tests.PostProcessing;

public class SearchAndReplaceTests
{
    private static SearchAndReplaceResourceEntry Entry(string search, string replace, float score, long count) =>
        new() { Search = search, Replace = replace, Score = score, SearchCounts = new() { ["lexicon"] = count } };

    [Fact]
    public void ProcessReplacesLongestSpansKeepsCapitalsAndHonoursThresholds()
    {
        var file = new SearchAndReplaceResourceFile
        {
            Name = "test",
            Root = new SearchAndReplaceResourceRoot
            {
                SearchReplaceEntries =
                [
                    Entry("med venlig hilsen", "mvh.", 0.9f, 10),
                    Entry("venlig", "VENLIG", 0.9f, 10),
                    Entry("tak", "tusind tak", 0.1f, 10),
                    Entry("hej", "goddag", 0.9f, 1),
                ]
            }
        };

        var result = SearchAndReplaceFromResourceFile.Process("hej tak. Med venlig hilsen", file, 0.5f, 5);

        Assert.Equal("hej tak. Mvh.", result.Output);
        Assert.Equal([4, 5, 6, 7, 8], result.ReplacedIndices.Order());
    }
}
