/*
 * Turns a Tesseract page into an ordered list of kept symbols plus a list of skipped ones, each
 * skipped entry carrying its reason. Symbols are walked one at a time through a chain of filters:
 * an ignore list, easily confused glyphs below 90 confidence, boxes made only of background
 * colour, caret-sized boxes touching the caret, and anything below 80 confidence. A kept symbol
 * may have its box clamped. A synthetic space is inserted before it when the gap to the previous
 * kept symbol looks like a real space. All rectangles use the screenshot's own pixel coordinates.
 */
using System.Drawing;
using System.Text;
using System.Windows;
using Tesseract;
using Rect = System.Windows.Rect;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public static class OcrParser
{
    /// <summary>
    /// Glyphs dropped only when their confidence is under 90; at 90 or above they go on to the
    /// later checks.
    /// </summary>
    static readonly string[] ConfusingSymbols = ["I", "i", "]", "}", "!", "f", "å"];
    /// <summary>
    /// Glyphs dropped at any confidence; this check runs before every other filter.
    /// </summary>
    static readonly string[] IgnoreSymbols = ["|"];
    public static OcrParsedSymbols CreateSymbolsList(Page ocrPage, Bitmap bmp, Rect caretRect, BmpCleaner.BmpCleanerResult bmpCleanerResult, StringBuilder log, OcrConfiguration ocrConfiguration)
    {
       
        var iterator = ocrPage.GetIterator();

        iterator.Begin();

        var symbols = new OcrParsedSymbols();

        // Smallest horizontal gap treated as a space: a third of the caret height, but never below
        // 3 px. For an 18 px caret this is 5.94 px; for a 6 px caret the 1.98 is raised to 3.
        var minGapOfRealCaret = Math.Max(caretRect.Height * 0.33f, 3d);

        // Starts at -1 so the first symbol logs as index 0; it counts every symbol visited, kept
        // or skipped, so logged indexes follow Tesseract's order.
        var index = -1;
        // A do-while is used because Begin already places the iterator on the first symbol; each
        // continue still jumps to the Next condition, so skipping never stalls the loop.
        do
        {
            index++;
            var symbol = iterator.GetText(PageIteratorLevel.Symbol);

            var confidence = iterator.GetConfidence(PageIteratorLevel.Symbol);

            
            // Symbols without a bounding box are dropped silently, with no ignored entry.
            if(iterator.TryGetBoundingBox(PageIteratorLevel.Symbol, out var symbolBounds))
            {
                var symbolBoundRect = new Rect(symbolBounds.X1, symbolBounds.Y1, symbolBounds.Width, symbolBounds.Height);

                if (IgnoreSymbols.Contains(symbol))
                {
                    symbols.IgnoredOcrSymbols.Add(new IgnoredOcrSymbols($"Skipping symbol [index: {index}, '{symbol}'] due to it being on the ignore list.", new OcrSymbols(symbol, symbolBoundRect, confidence)));
                    continue;
                }

                // Ocr often gets confused with the dot on the I and the tooltips
                if(ConfusingSymbols.Contains(symbol) && confidence < 90f)
                {
                    symbols.IgnoredOcrSymbols.Add(new IgnoredOcrSymbols($"Skipping symbol [index: {index}, '{symbol}'] due to low confidence and it is a easy mistaken symbol.", new OcrSymbols(symbol, symbolBoundRect, confidence)));
                    continue;
                }
                
                // Remove symbol if the symbol is the same color as the background - workaround since descenders can have the same background
                if(IsSameColorAsBackground(bmp, symbolBoundRect, bmpCleanerResult))
                {
                    symbols.IgnoredOcrSymbols.Add(new IgnoredOcrSymbols($"Skipping symbol [index: {index}, '{symbol}'] the symbol is the same color as the background", new OcrSymbols(symbol, symbolBoundRect, confidence)));
                    continue;
                }

                // A box that touches the caret and is within 2 px of its width and height is taken
                // to be the caret itself read as a glyph.
                if (caretRect.IntersectsWith(symbolBoundRect) && Math.Abs(symbolBoundRect.Width - caretRect.Width) <= 2f && Math.Abs(symbolBoundRect.Height - caretRect.Height) <= 2f )
                {
                    Console.WriteLine();
                    symbols.IgnoredOcrSymbols.Add(new IgnoredOcrSymbols($"Skipping symbol [index: {index}, '{symbol}'] due to caret overlap.", new OcrSymbols(symbol, symbolBoundRect, confidence)));
                    continue;
                }

                // Remove symbols with a low confidence - hmm they should not be read to begin with...
                if (confidence < 80)
                {
                    symbols.IgnoredOcrSymbols.Add(new IgnoredOcrSymbols($"Skipping symbol [index: {index}, '{symbol}'] due to low confidence", new OcrSymbols(symbol, symbolBoundRect, confidence)));
                    continue;
                }

                if (ocrConfiguration.ClampSymbolRects)
                {
                    var clampedRect = SymbolsClamper.ClampSymbolRect(symbolBoundRect, bmp,  bmpCleanerResult);
                    if (symbolBoundRect != clampedRect)
                    {
                        log.AppendLine($"Clamps symbol rect: [index: {index}, '{symbol}'] from: {symbolBoundRect} to: {clampedRect}");
                        symbolBoundRect = clampedRect;
                    }
                }

                if (symbols.Symbols.Count > 0)
                {
                    var previousSymbol = symbols.Symbols[symbols.Symbols.Count - 1];
                    var previousSymbolRight = previousSymbol.Rect.X + previousSymbol.Rect.Width;

                    // The gap runs from the previous kept symbol's right edge, after any clamping,
                    // to this symbol's unclamped Tesseract left edge. Example: previous right at
                    // 40, X1 at 47, threshold 5.94, so the gap of 7 adds a space 7 px wide.
                    var gapSize = symbolBounds.X1 - previousSymbolRight;
                    var symbolOnNewLine = iterator.IsAtBeginningOf(PageIteratorLevel.TextLine); 

                    // && binds tighter than ||: any positive gap counts when this symbol starts a
                    // new text line; otherwise the gap must beat the caret-based threshold. The
                    // space takes the caret's Y and height and a confidence of 100.
                    if (gapSize > 0 && symbolOnNewLine || gapSize > minGapOfRealCaret)
                    {
                        // Add whitespace
                        symbols.Symbols.Add(new OcrSymbols(" ", new Rect(previousSymbolRight, caretRect.Y,
                        gapSize, caretRect.Height), 100));
                    }
                }

                symbols.Symbols.Add(new OcrSymbols(symbol, symbolBoundRect, confidence));
            }
        } while (iterator.Next(PageIteratorLevel.Symbol));

        return symbols;
    }

    /// <summary>
    /// Answers whether every pixel in the rect equals the cleaner's background colour, and false
    /// when no background is known. The rect is clamped to the bitmap first, so a box outside the
    /// image, or one covering no whole pixel, loops zero times and counts as background. The scan
    /// stops at the first pixel that differs.
    /// </summary>
    private static bool IsSameColorAsBackground(Bitmap bmp, Rect rect, BmpCleaner.BmpCleanerResult bmpCleanerResult)
    {
        if (!bmpCleanerResult.BackgroundColor.HasValue)
        {
            return false;
        }

        int left = Math.Clamp((int)rect.X, 0, bmp.Width);
        int top = Math.Clamp((int)rect.Y, 0, bmp.Height);
        int right = Math.Clamp((int)(rect.X + rect.Width), 0, bmp.Width);
        int bottom = Math.Clamp((int)(rect.Y + rect.Height), 0, bmp.Height);


        for (int y = top; y < bottom; y++)
        {
            for (int x = left; x < right; x++)
            {
                var pixelColor = bmp.GetPixel(x, y);

                // Compare pixel color to the cached background
                if (pixelColor != bmpCleanerResult.BackgroundColor.Value)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
