// Stand-in for the Tesseract package's enumerations (Tesseract OCR wrapper, not served here),
// with the package's member names.
namespace Tesseract
{
    public enum EngineMode
    {
        TesseractOnly = 0,
        LstmOnly = 1,
        TesseractAndLstm = 2,
        Default = 3
    }

    public enum PageSegMode
    {
        OsdOnly = 0,
        AutoOsd = 1,
        AutoOnly = 2,
        Auto = 3,
        SingleColumn = 4,
        SingleBlockVertText = 5,
        SingleBlock = 6,
        SingleLine = 7,
        SingleWord = 8,
        CircleWord = 9,
        SingleChar = 10,
        SparseText = 11,
        SparseTextOsd = 12,
        RawLine = 13
    }

    public enum PageIteratorLevel
    {
        Block = 0,
        Para = 1,
        TextLine = 2,
        Word = 3,
        Symbol = 4
    }
}
