/*
 * Resolves horizontal overlaps between neighbouring OCR symbol boxes. Clean copies the symbol list
 * and lets AdjustOverlaps rewrite that copy in place, pair by pair from left to right. It then
 * returns a new OcrParsedSymbols with a copied ignored list, so the input's lists stay as they
 * were. Only X and Width change; Y and Height are kept.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public class RemoveOverlaps
{
    public static OcrParsedSymbols Clean(OcrParsedSymbols symbols, StringBuilder log)
    {
        var symbolList = symbols.Symbols.ToList(); // copy so we can modify
        AdjustOverlaps(symbolList, log);

        return new OcrParsedSymbols
        {
            IgnoredOcrSymbols = symbols.IgnoredOcrSymbols.ToList(),
            Symbols = symbolList
        };
    }

    /// <summary>
    /// Adjust overlapping X boundaries of symbols based on width heuristics.
    /// </summary>
    private static void AdjustOverlaps(List<OcrSymbols> symbols, StringBuilder log)
    {
        // Only adjacent pairs are compared. A write to symbols[i + 1] becomes current on the next
        // pass, so trims carry forward along the line.
        for (int i = 0; i < symbols.Count - 1; i++)
        {
            var current = symbols[i];
            var next = symbols[i + 1];

            // Positive when current's right edge passes next's left edge. Example: current at X 10
            // with width 12 and next at X 20 give an overlap of 2.
            double overlap = (current.Rect.X + current.Rect.Width) - next.Rect.X;

            if (overlap > 0)
            {
                Rect newCurrent = current.Rect;
                Rect newNext = next.Rect;

                // A symbol more than twice as wide as its neighbour gives up the whole overlap by
                // itself. Example: current at X 0 with width 30 and next at X 25 with width 8 give
                // an overlap of 5, and since 30 > 16 current shrinks to width 25.
                if (current.Rect.Width > 2 * next.Rect.Width)
                {
                    // current is significantly wider
                    newCurrent = new Rect(
                        current.Rect.X,
                        current.Rect.Y,
                        current.Rect.Width - overlap,
                        current.Rect.Height);

                    log.AppendLine($"[{ i }:'{current.Text}'] overlaps [{ i + 1 }:'{next.Text}'] by {overlap:0.##} px. "
                        + $"[{i}:'{current.Text}'] is significantly wider ({current.Rect.Width:0.##} >> {next.Rect.Width:0.##}). "
                        + $"Shortening it to width {newCurrent.Width:0.##}.");
                }
                else if (next.Rect.Width > 2 * current.Rect.Width)
                {
                    // next is significantly wider
                    newNext = new Rect(
                        next.Rect.X + overlap,
                        next.Rect.Y,
                        next.Rect.Width - overlap,
                        next.Rect.Height);

                    log.AppendLine($"[{i }:'{current.Text}'] overlaps [{ i + 1 }:'{next.Text}'] by {overlap:0.##} px. "
                        + $"[{i + 1}:'{next.Text}'] is significantly wider ({next.Rect.Width:0.##} >> {current.Rect.Width:0.##}). "
                        + $"Shortening it to width {newNext.Width:0.##} and shifting X to {newNext.X:0.##}.");
                }
                else
                {
                    // Similar size -> split overlap equally
                    double reduce = overlap / 2.0;
                    // Example: widths 12 and 10 with an overlap of 2 each lose 1, giving current
                    // width 11 and next at X 21 with width 9.
                    newCurrent = new Rect(
                        current.Rect.X,
                        current.Rect.Y,
                        current.Rect.Width - reduce,
                        current.Rect.Height);

                    newNext = new Rect(
                        next.Rect.X + reduce,
                        next.Rect.Y,
                        next.Rect.Width - reduce,
                        next.Rect.Height);

                    log.AppendLine($"[{i }:'{current.Text}'] overlaps [{ i + 1 }:'{next.Text}'] by {overlap:0.##} px. "
                        + $"Widths are similar ({current.Rect.Width:0.##} vs {next.Rect.Width:0.##}). "
                        + $"Reducing both equally by {reduce:0.##} px. "
                        + $"New widths: {newCurrent.Width:0.##} and {newNext.Width:0.##}.");
                }

                // Update back into the list
                symbols[i] = current with { Rect = newCurrent };
                // Both entries are written back even when one rect is unchanged; with makes a copy
                // rather than altering the old value.
                symbols[i + 1] = next with { Rect = newNext };
            }
        }
    }
}
