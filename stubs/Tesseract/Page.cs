// Stand-in for Tesseract.Page (Tesseract OCR wrapper, not served here): the result of one
// recognition. The stand-in engine recognises nothing, so the page holds no text.
using System;

namespace Tesseract
{
    public sealed class Page : IDisposable
    {
        internal Page(TesseractEngine engine, Pix image, PageSegMode pageSegmentMode)
        {
            Engine = engine;
            Image = image;
            PageSegmentMode = pageSegmentMode;
        }

        public TesseractEngine Engine { get; }
        public Pix Image { get; }
        public PageSegMode PageSegmentMode { get; }

        public string GetText()
        {
            return string.Empty;
        }

        public ResultIterator GetIterator()
        {
            return new ResultIterator(this);
        }

        public void Dispose()
        {
        }
    }
}
