// Stand-in for Tesseract.Pix (Tesseract OCR wrapper, not served here): the image handed to the
// engine. Only its size is kept.
using System;

namespace Tesseract
{
    public sealed class Pix : IDisposable
    {
        private Pix(int width, int height, int depth)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        public int Width { get; }
        public int Height { get; }
        public int Depth { get; }

        public static Pix Create(int width, int height, int depth)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("The image must have a positive width and height.");
            }
            return new Pix(width, height, depth);
        }

        public void Dispose()
        {
        }
    }
}
