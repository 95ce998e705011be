/*
 * Cleans a captured text-box bitmap in place before OCR. It takes the most common colour of the
 * whole image as the background and the most common colour inside the caret rectangle as the caret
 * colour. It then repaints caret pixels and near-solid lines with that background colour. Both
 * colour lookups use TryGetDominantColor, and every later step needs the background colour, so a
 * failed lookup ends the run early and skips the remaining steps. Configuration flags can switch
 * off the caret step and the line step, and each decision is appended to the shared log builder.
 */
using System.Drawing;
using System.Text;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public static class BmpCleaner
{
    public static BmpCleanerResult CleanBmp(Bitmap bmp, Rect caretRect, OcrConfiguration ocrConfiguration, StringBuilder log)
    {
        var bmpCleanerResult = new BmpCleanerResult();
        
        bmpCleanerResult.BackgroundColor = TryGetDominantColor(bmp);
        if (bmpCleanerResult.BackgroundColor is null)
        {
            log.AppendLine("Failed to find a dominent background color");
            return bmpCleanerResult;
        }
        else
        {
            log.AppendLine($"Found background color: {bmpCleanerResult.BackgroundColor}");
        }

        // The caret colour must cover at least 40% of the clamped caret rectangle. A thin caret
        // inside a wide rectangle can fall short of that, which ends the run here without the line
        // step.
        bmpCleanerResult.CaretColor = TryGetDominantColor(bmp, caretRect);
        if (bmpCleanerResult.CaretColor is null)
        {
            log.AppendLine("Failed to find a dominent caret color");
            return bmpCleanerResult;
        }
        else
        {
            log.AppendLine($"Found caret color: {bmpCleanerResult.CaretColor}");
        }

        // When both colours match, repainting would change nothing, so only a log entry is made.
        // The line step below still runs.
        if (bmpCleanerResult.BackgroundColor == bmpCleanerResult.CaretColor)
        {
            log.AppendLine("Caret color and background color appears to be the same");
        }
        else
        {
            if (ocrConfiguration.OverwriteCaretWithBackgroundColor)
            {
                OverwriteColor(bmp, caretRect, bmpCleanerResult.CaretColor.Value, bmpCleanerResult.BackgroundColor.Value, log);
            }
            else
            {
                log.AppendLine("Skips Overwrite Caret With Background Color, due to the flag OverwriteCaretWithBackgroundColor is set to false");
            }

        }

        if (ocrConfiguration.OverwriteLinesWithBackgroundColor)
        {
            TryRemoveSolidColoredLines(bmp, bmpCleanerResult.BackgroundColor.Value, log);
        }
        else
        {
            log.AppendLine("Skips Overwrite solid lines With Background Color, due to the flag OverwriteLinesWithBackgroundColor is set to false");
        }

        return bmpCleanerResult;

        

    }

    /// <summary>
    /// Replaces only pixels exactly equal to fromColor inside the rectangle, so glyph pixels of
    /// other colours that overlap it are left alone. Edges are truncated to int and clamped to the
    /// bitmap. A rectangle partly outside the image is cut to its visible part, and one fully
    /// outside touches nothing.
    /// </summary>
    private static void OverwriteColor(Bitmap bmp, Rect rect, Color fromColor, Color toColor, StringBuilder log)
    {
        var xFrom = Math.Clamp((int)rect.X, 0, bmp.Width);
        var yFrom = Math.Clamp((int)rect.Y, 0, bmp.Height);
        var xTo = Math.Clamp((int)(rect.X + rect.Width), 0, bmp.Width);
        // Example: Y=8.6 and Height=10 give yFrom 8 and yTo (int)18.6 = 18, so rows 8 to 17 are
        // scanned.
        var yTo = Math.Clamp((int)(rect.Y + rect.Height), 0, bmp.Height);
        var hits  = 0;
        for (int y = yFrom; y < yTo; y++)
        {
            for (int x = xFrom; x < xTo; x++)
            {
                if (bmp.GetPixel(x, y) == fromColor)
                {
                    bmp.SetPixel(x, y, toColor);
                    hits++;
                }
            }
        }

        log.AppendLine($"Number of pixel overwritten: {hits}");
    }

    public class BmpCleanerResult
    {
        public bool RemovedCaret { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? CaretColor { get; set; }
    }

    /// <summary>
    /// Returns the single ARGB value that occurs most often in the clamped region. It returns null
    /// when the region is empty or when that colour's share is below dominanceThreshold. Example: a
    /// 100×20 region has 2000 pixels, so at the default 0.4 the top colour needs at least 800 of
    /// them.
    /// </summary>
    private static Color? TryGetDominantColor(
     Bitmap bmp,
     Rect? rect = null,
     double dominanceThreshold = 0.4)
    {
        // Determine bounds
        int x1 = rect == null
            ? 0
            : Math.Clamp((int)rect.Value.X, 0, bmp.Width);

        int y1 = rect == null
            ? 0
            : Math.Clamp((int)rect.Value.Y, 0, bmp.Height);

        int x2 = rect == null
            ? bmp.Width
            : Math.Clamp((int)(rect.Value.X + rect.Value.Width), 0, bmp.Width);

        int y2 = rect == null
            ? bmp.Height
            : Math.Clamp((int)(rect.Value.Y + rect.Value.Height), 0, bmp.Height);

        int total = (x2 - x1) * (y2 - y1);
        if (total <= 0) return null;

        // Count colors
        var counts = new Dictionary<int, int>();

        for (int y = y1; y < y2; y++)
        {
            for (int x = x1; x < x2; x++)
            {
                // Counting by ToArgb groups pixels by exact channel values, so antialiased edge
                // shades count as separate colours.
                int argb = bmp.GetPixel(x, y).ToArgb();

                if (counts.TryGetValue(argb, out int count))
                    counts[argb] = count + 1;
                else
                    counts[argb] = 1;
            }
        }

        // Find most frequent color
        int max = 0;
        int dominantArgb = 0;

        foreach (var kv in counts)
        {
            // Strict greater-than keeps the first colour reached when two counts tie.
            if (kv.Value > max)
            {
                max = kv.Value;
                dominantArgb = kv.Key;
            }
        }

        double ratio = (double)max / total;

        return ratio >= dominanceThreshold
            ? Color.FromArgb(dominantArgb)
            : (Color?)null;
    }

    /// <summary>
    /// Scans every row and then every column for a non-background colour that fills at least
    /// dominanceThreshold of that line, such as a border or underline. In each such line it
    /// repaints the pixels of that colour with the background colour, and the other pixels stay as
    /// they were. With the default 0.95, no two colours can both qualify in one line, so at most
    /// one colour is repainted per line. Returns whether any pixel changed.
    /// </summary>
    public static bool TryRemoveSolidColoredLines(
        Bitmap bmp,
        Color backgroundColor,
        StringBuilder log,
        double dominanceThreshold = 0.95)
    {
        int width = bmp.Width;
        int height = bmp.Height;
        int replacedPixels = 0;

        // --- 1. Check for horizontal solid lines
        for (int y = 0; y < height; y++)
        {
            var colorCount = new Dictionary<int, List<int>>();

            for (int x = 0; x < width; x++)
            {
                var c = bmp.GetPixel(x, y);
                int argb = c.ToArgb();

                if (!colorCount.ContainsKey(argb))
                    colorCount[argb] = new List<int>();
                colorCount[argb].Add(x);
            }

            // Find the first non-background color dominating this row
            foreach (var kv in colorCount)
            {
                // Example: a 200-pixel-wide row needs 190 pixels of one colour. A row that is 95%
                // background never qualifies, because the background key is excluded.
                if (kv.Value.Count >= width * dominanceThreshold && kv.Key != backgroundColor.ToArgb())
                {
                    // Overwrite the solid row with background color
                    foreach (var x in kv.Value)
                    {
                        bmp.SetPixel(x, y, backgroundColor);
                        replacedPixels++;
                    }
                    break;
                }
            }
        }

        // --- 2. Check for vertical solid lines
        for (int x = 0; x < width; x++)
        {
            // Columns are scanned after the row pass, so pixels it already turned to background
            // count toward the background here.
            var colorCount = new Dictionary<int, List<int>>();

            for (int y = 0; y < height; y++)
            {
                var c = bmp.GetPixel(x, y);
                int argb = c.ToArgb();

                if (!colorCount.ContainsKey(argb))
                    colorCount[argb] = new List<int>();
                colorCount[argb].Add(y);
            }

            // Find the first non-background color dominating this column
            foreach (var kv in colorCount)
            {
                if (kv.Value.Count >= height * dominanceThreshold && kv.Key != backgroundColor.ToArgb())
                {
                    // Overwrite the solid column with background color
                    foreach (var y in kv.Value)
                    {
                        bmp.SetPixel(x, y, backgroundColor);
                        replacedPixels++;
                    }
                    break;
                }
            }
        }

        log.AppendLine($"Replaced {replacedPixels} line pixels with background color.");
        return replacedPixels > 0;
    }
}   
