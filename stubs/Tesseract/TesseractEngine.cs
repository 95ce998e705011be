// Stand-in for Tesseract.TesseractEngine (Tesseract OCR wrapper, not served here). The OCR engine
// can't be had: this plain stand-in loads no trained data and its pages hold no text.
using System;

namespace Tesseract
{
    public class TesseractEngine : IDisposable
    {
        public TesseractEngine(string datapath, string language, EngineMode engineMode)
        {
            DataPath = datapath;
            Language = language;
            EngineMode = engineMode;
        }

        public string DataPath { get; }
        public string Language { get; }
        public EngineMode EngineMode { get; }
        public bool IsDisposed { get; private set; }

        public Page Process(Pix image, PageSegMode? pageSegMode = null)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(TesseractEngine));
            }
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }
            return new Page(this, image, pageSegMode ?? PageSegMode.Auto);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
