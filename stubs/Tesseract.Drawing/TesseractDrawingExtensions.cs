// Stand-in for Tesseract.Drawing's TesseractDrawingExtensions (package Tesseract.Drawing, not
// served here): lets the engine take a System.Drawing Bitmap by turning it into a Pix.
using System.Drawing;

namespace Tesseract.Drawing
{
    public static class TesseractDrawingExtensions
    {
        public static Page Process(this TesseractEngine engine, Bitmap image, PageSegMode? pageSegMode = null)
        {
            using var pix = Pix.Create(image.Width, image.Height, Image.GetPixelFormatSize(image.PixelFormat));
            return engine.Process(pix, pageSegMode);
        }
    }
}
