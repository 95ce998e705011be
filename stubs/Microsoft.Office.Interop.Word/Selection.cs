// Stand-in for Microsoft.Office.Interop.Word.Selection (Word primary interop assembly, not served
// here). Word is a host program: a plain interface with the members the text readers and the
// editing commands call; the ref object arguments are those of the interop assembly.
namespace Microsoft.Office.Interop.Word
{
    public interface Selection
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Range Range { get; }
        Font Font { get; set; }
        Tables Tables { get; }
        Cells Cells { get; }
        Paragraphs Paragraphs { get; }
        Sentences Sentences { get; }

        void TypeText(string Text);
        int Expand(ref object Unit);
        int Move(ref object Unit, ref object Count);
        int StartOf(ref object Unit, ref object Extend);
        int EndOf(ref object Unit, ref object Extend);
        int Delete(ref object Unit, ref object Count);
        void Collapse(ref object Direction);
    }
}
