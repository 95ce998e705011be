// Stand-in for Tesseract.PageIterator and Tesseract.ResultIterator (Tesseract OCR wrapper, not
// served here): they walk the recognised blocks, lines, words and symbols of a page. The
// stand-in's pages are empty, so the iterator is on no element: no text, no box, no next.
using System;

namespace Tesseract
{
    public class PageIterator : IDisposable
    {
        internal PageIterator(Page page)
        {
            Page = page;
        }

        protected Page Page { get; }

        public void Begin()
        {
        }

        public bool Next(PageIteratorLevel level)
        {
            return false;
        }

        public bool IsAtBeginningOf(PageIteratorLevel level)
        {
            return false;
        }

        public bool TryGetBoundingBox(PageIteratorLevel level, out Rect bounds)
        {
            bounds = default;
            return false;
        }

        public void Dispose()
        {
        }
    }

    public sealed class ResultIterator : PageIterator
    {
        internal ResultIterator(Page page) : base(page)
        {
        }

        public string GetText(PageIteratorLevel level)
        {
            return null;
        }

        public float GetConfidence(PageIteratorLevel level)
        {
            return 0f;
        }
    }
}
