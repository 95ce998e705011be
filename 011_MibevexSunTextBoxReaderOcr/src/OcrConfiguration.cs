/*
 * Holds the switches for BmpCleaner's caret and line repainting and for BmpDebugPainter's
 * outlines, together with the outline colours. Cleaning and most drawing are on by default, while
 * ignored-symbol outlines are off.
 */
using System.Drawing;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public class OcrConfiguration
{
    public bool OverwriteCaretWithBackgroundColor { get; set; } = true;

    public bool OverwriteLinesWithBackgroundColor { get; set; } = true;

    public bool RemoveOcrSymbolOverlaps { get; set; } = true;

    public bool ClampSymbolRects { get; set; } = true;

    /// Debug
    public bool DrawIgnoredSymbols { get; set; }
    public bool DrawWhiteSpaces { get; set; } = true;
    public bool DrawCaret { get; set; } = true;
    public bool DrawSymbols { get; set; } = true;

    /// <summary>
    /// BmpDebugPainter cycles through these by non-space symbol index, so the array needs at least
    /// one entry while DrawSymbols is on.
    /// </summary>
    public Color[] SymbolsColors { get; set; } = new[]
    {Color.Blue, Color.Green, Color.DarkCyan };

    public Color IgnoredSymbolsColors { get; set; } = Color.Gray;
    public Color WhiteSpaceColor { get; set; } = Color.Pink;
    public Color CaretColor { get; set; } = Color.Red;
}
