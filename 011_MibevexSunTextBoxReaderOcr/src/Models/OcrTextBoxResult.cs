/*
 * Bundles a text box result with its original bitmap and a debug bitmap.
 */
using System.Drawing;

namespace Mibevex.Sun.TextBoxReader.Ocr.Models;

public class OcrTextBoxResult
{
    public required TextBoxResult TextBoxResult { get; set; }

    public Bitmap OriginalBitmap { get; set; }

    public Bitmap DebugBitmap { get; set; }
}
