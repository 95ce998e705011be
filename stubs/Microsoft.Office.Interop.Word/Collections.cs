// Stand-in for the Word collections Paragraphs, Sentences, Tables and Cells and their items
// (Word primary interop assembly, not served here). Word is a host program: plain interfaces,
// only the members the code calls. Collections are indexed from 1, as in Word.
namespace Microsoft.Office.Interop.Word
{
    public interface Paragraphs
    {
        int Count { get; }
        Paragraph First { get; }
        Paragraph Last { get; }
        Paragraph this[int Index] { get; }
    }

    public interface Paragraph
    {
        Range Range { get; }
    }

    public interface Sentences
    {
        int Count { get; }
        Range First { get; }
        Range Last { get; }
        Range this[int Index] { get; }
    }

    public interface Tables
    {
        int Count { get; }
    }

    public interface Cells
    {
        int Count { get; }
        Cell this[int Index] { get; }
    }

    public interface Cell
    {
        Range Range { get; }
    }

    public interface Font
    {
        int Bold { get; set; }
        int Italic { get; set; }
    }
}
