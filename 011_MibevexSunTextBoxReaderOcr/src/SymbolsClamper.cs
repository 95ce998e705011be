/*
 * Shrinks a symbol rectangle to the tightest box of pixels that differ from the cleaner's
 * background color. The rectangle is first clamped inside the bitmap. Each edge then walks inward
 * until its column or row holds a pixel that is not background. Every scan runs across the clamped
 * bounds, not the already trimmed ones.
 */
using System.Drawing;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public static class SymbolsClamper
{
    public static Rect ClampSymbolRect(Rect symbolRect, Bitmap bmp, BmpCleaner.BmpCleanerResult bmpCleanerResult)
    {
        var left = int.Clamp((int)symbolRect.X, 0, bmp.Width - 1);
        var top = int.Clamp((int)symbolRect.Y, 0, bmp.Height - 1);
        // Right and bottom are inclusive: X 3.7 with Width 4 truncates to 6, so columns 3 to 6 are
        // scanned.
        var right = int.Clamp((int)(symbolRect.X + (symbolRect.Width - 1)), 0, bmp.Width - 1);
        var bottom = int.Clamp((int)(symbolRect.Y + (symbolRect.Height - 1)), 0, bmp.Height - 1);

        var clampedLeft = left;
        for (var x = left; x <= right; x++)
        {
            clampedLeft = x;

            if (DoesVerticalLineContainColor(bmp, bmpCleanerResult, top, bottom, x))
                break;
        }

        var clampedRight = right;
        for (var x = right; x >= left; x--)
        {
            clampedRight = x;

            if (DoesVerticalLineContainColor(bmp, bmpCleanerResult, top, bottom, x))
                break;
        }

        var clampedTop = top;
        for (var y = top; y <= bottom; y++)
        {
            clampedTop = y;

            if (DoesHorizontalLineContainColor(bmp, bmpCleanerResult, left, right, y))
                break;
        }

        var clampedBottom = bottom;
        for (var y = bottom; y >= top; y--)
        {
            clampedBottom = y;

            if (DoesHorizontalLineContainColor(bmp, bmpCleanerResult, left, right, y))
                break;
        }

        // When every column is background, the left walk stops at right and the right walk stops
        // at left, so Math.Abs keeps the width positive: left 2 and right 5 give a width of 2.
        return new Rect(clampedLeft, clampedTop, Math.Abs(clampedRight - clampedLeft + 1), Math.Abs(clampedBottom - clampedTop + 1));
    }

    private static bool DoesVerticalLineContainColor(Bitmap bmp, BmpCleaner.BmpCleanerResult bmpCleanerResult, int y0, int y1, int x)
    {
        var result = false;

        // Every pixel from y0 to y1 inclusive is read, and any one that differs from the
        // background makes the column count as ink.
        for (var y = y0; y <= y1; y++)
        {
            var color = bmp.GetPixel(x, y);

            if (color != bmpCleanerResult.BackgroundColor)
                result = true;
        }

        return result;
    }

    private static bool DoesHorizontalLineContainColor(Bitmap bmp, BmpCleaner.BmpCleanerResult bmpCleanerResult, int x0, int x1, int y)
    {
        var result = false;

        for (var x = x0; x <= x1; x++)
        {
            var color = bmp.GetPixel(x, y);

            if (color != bmpCleanerResult.BackgroundColor)
                result = true;
        }

        return result;
    }
}
