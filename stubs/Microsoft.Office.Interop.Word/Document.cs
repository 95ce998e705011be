// Stand-in for Microsoft.Office.Interop.Word._Document and Document (Word primary interop
// assembly, not served here). Word is a host program: plain interfaces, only the members the code
// calls.
namespace Microsoft.Office.Interop.Word
{
    public interface _Document
    {
        bool ReadOnly { get; }
        WdProtectionType ProtectionType { get; }
        Paragraphs Paragraphs { get; }
        Range Range(ref object Start, ref object End);
    }

    public interface Document : _Document
    {
    }
}
