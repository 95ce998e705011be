using Mibevex.Sun.Shared.Logic.GDPR;

namespace Mibevex.Tests.PostProcessing;

public class GdprTests
{
    [Fact]
    public void PersonalInfoFinderSpotsCprPhoneAndEmail()
    {
        Assert.True(PersonalInfoFinder.Process("cpr 010190-1234"));
        Assert.True(PersonalInfoFinder.Process("ring på 12 34 56 78"));
        Assert.True(PersonalInfoFinder.Process("skriv til jens.hansen@eksempel.dk"));
        Assert.False(PersonalInfoFinder.Process("patienten har det godt, 12 34"));
    }

    [Fact]
    public void NameFinderSpotsNamesAndRoadsOfSeveralWords()
    {
        var finder = new NameFinder();

        Assert.True(finder.Process("jeg talte med Mette i går"));
        Assert.True(finder.CheckRoadnames("hun bor i Store Kongensgade"));
        Assert.False(finder.Process("patienten har det godt"));
    }

    [Fact]
    public void NameFinderLeavesOutNamesOnTheAllowList()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            string deny = Path.Combine(folder, "deny.txt");
            string allow = Path.Combine(folder, "allow.txt");
            File.WriteAllLines(deny, ["Holm", "Skov"]);
            File.WriteAllLines(allow, ["Skov"]);
            var none = new List<string>();
            var finder = new NameFinder([deny], [allow], none, none, none, none, none, none, relativePathToDll: false);

            Assert.True(finder.Process("hr. Holm"));
            Assert.False(finder.Process("en tur i Skov"));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
