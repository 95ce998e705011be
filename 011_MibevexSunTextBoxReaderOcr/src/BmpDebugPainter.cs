/*
 * Draws one-pixel outlines onto a bitmap to show an OCR result: recognised symbols, spaces,
 * ignored symbols and the caret. Each group is switched on or off and coloured by an
 * OcrConfiguration, and a null configuration falls back to one shared default instance. Outlines
 * are drawn in that fixed order, so the caret is painted last and covers any outline it overlaps.
 */
using System.Drawing;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

static class BmpDebugPainter
{
    private static readonly OcrConfiguration defaultConfiguration = new OcrConfiguration();
    public static void DrawSymbolsAndCaret(Bitmap bmp,
        OcrParsedSymbols ocrParsedSymbols,
        Rect caretRect, 
        OcrConfiguration? ocrConfiguration = null)
    {
        if (ocrConfiguration is null)
        {
            ocrConfiguration = defaultConfiguration;
        }

        if (ocrConfiguration.DrawWhiteSpaces || ocrConfiguration.DrawSymbols)
        {
            int symbolIndex = 0;
            foreach (OcrSymbols symbol in ocrParsedSymbols.Symbols)
            {
                if (ocrConfiguration.DrawWhiteSpaces && symbol.Text == " ")
                {
                    DrawRect(bmp, symbol.Rect, ocrConfiguration.WhiteSpaceColor);
                }

                if (ocrConfiguration.DrawSymbols && symbol.Text != " ")
                {
                    // The colour index advances only for non-space symbols and wraps around. With
                    // the three default colours, the fourth drawn symbol gets index 3 % 3 = 0, the
                    // first colour again. The array must hold at least one colour here.
                    var color = ocrConfiguration.SymbolsColors[symbolIndex % ocrConfiguration.SymbolsColors.Length];
                    DrawRect(bmp, symbol.Rect, color);
                    symbolIndex++;
                }
            }
        }

        if (ocrConfiguration.DrawIgnoredSymbols)
        {
            foreach (IgnoredOcrSymbols symbol in ocrParsedSymbols.IgnoredOcrSymbols)
            {
                DrawRect(bmp, symbol.Symbol.Rect, ocrConfiguration.IgnoredSymbolsColors);
            }
        }

        if (ocrConfiguration.DrawCaret)
        {
            DrawRect(bmp, caretRect, ocrConfiguration.CaretColor);
        }
    }

    /// <summary>
    /// Outlines the rectangle using inclusive pixel bounds clamped to the last valid index, so
    /// SetPixel always gets an in-range coordinate. Example: X=10 and Width=5 give columns 10 to
    /// 14, which is five pixels. A rectangle lying fully to the right of the image collapses onto
    /// the last column.
    /// </summary>
    private static void DrawRect(Bitmap bmp, Rect rect, Color color)
    {
        var x1 = Math.Clamp((int)rect.X, 0, bmp.Width - 1);
        var y1 = Math.Clamp((int)rect.Y, 0, bmp.Height - 1);
        var x2 = Math.Clamp((int)(rect.X + rect.Width - 1), 0, bmp.Width - 1);
        var y2 = Math.Clamp((int)(rect.Y + rect.Height - 1), 0, bmp.Height - 1);
        for (int x = x1; x <= x2; x++)
        {
            bmp.SetPixel(x, y1, color); // Top border
        }

        for (int x = x1; x <= x2; x++)
        {
            bmp.SetPixel(x, y2, color); // Bottom border
        }

        for (int y = y1; y <= y2; y++)
        {
            bmp.SetPixel(x1, y, color); // Left border
        }

        for (int y = y1; y <= y2; y++)
        {
            bmp.SetPixel(x2, y, color); // Right border
        }
    }
}
