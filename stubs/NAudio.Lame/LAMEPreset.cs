// Stand-in for NAudio.Lame's LAMEPreset (package NAudio.Lame, not served here): the preset the
// code passes to LameMP3FileWriter.
namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        STANDARD
    }
}
