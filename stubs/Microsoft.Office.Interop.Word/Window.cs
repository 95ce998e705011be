// Stand-in for Microsoft.Office.Interop.Word.Window (Word primary interop assembly, not served
// here): the document window object Word hands out for its document pane, which leads to the
// Application. A plain interface, so no COM object from a real Word casts to it.
namespace Microsoft.Office.Interop.Word
{
    public interface Window
    {
        Application Application { get; }
    }
}
