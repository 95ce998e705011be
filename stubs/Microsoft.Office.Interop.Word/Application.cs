// Stand-in for Microsoft.Office.Interop.Word.Application (Word primary interop assembly, not
// served here). Word is a host program: a plain interface, only the members the code calls.
namespace Microsoft.Office.Interop.Word
{
    public interface Application
    {
        Document ActiveDocument { get; }
        Selection Selection { get; }
    }
}
