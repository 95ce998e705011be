// Stand-in for Microsoft.Office.Interop.Word.Range (Word primary interop assembly, not served
// here). Word is a host program: a plain interface, only the members the code calls.
namespace Microsoft.Office.Interop.Word
{
    public interface Range
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Font Font { get; set; }

        void Select();
        int Delete(ref object Unit, ref object Count);
    }
}
