/*
 * Turns OCR symbols and a caret rectangle into one text string and a caret index into that string.
 * Symbols are joined left to right by X. The caret's horizontal centre is then matched against
 * four cases in order: a space symbol under it, the area before or on the first symbol, the area
 * after or on the last symbol, and finally the nearest gap between neighbours. A third of the
 * caret height is the gap width beyond which a space is taken to be missing from the OCR output,
 * and such a space is inserted into the returned text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public static class OcrCaretFinder
{
    public static OcrTextAndCaret FindCaret(Rect caretRect, List<OcrSymbols> symbols)
    {
        if (symbols.Count == 0)
        {
            return new OcrTextAndCaret("", 0);
        }

        // OrderBy is stable, so symbols with equal X keep their input order. The text is built as
        // though all symbols lie on one line.
        var orderedSymbols = symbols.OrderBy(s => s.Rect.X).ToList();
        var ocrText = string.Concat(orderedSymbols.Select(s => s.Text));
        var caretCenterX = caretRect.X + (caretRect.Width / 2);
        // Example: a caret 20 pixels high gives a threshold of 6.6 pixels.
        var tooBigSpaceThreshold = caretRect.Height * 0.33f;



        // Try to find a whitespace symbol under the caret center
        var symbolAtCaret = orderedSymbols.FirstOrDefault(s =>
            {
                if (s.Text == " ")
                {
                    return caretCenterX >= s.Rect.X && caretCenterX <= s.Rect.X + s.Rect.Width;
                }
                else
                {
                    return false;
                } 
            });

        if (symbolAtCaret != null)
        {
            var symbolIndex = orderedSymbols.IndexOf(symbolAtCaret);
            var charCountBefore = orderedSymbols.Take(symbolIndex).Sum(s => s.Text.Length);

            var symbolLeftEdge = symbolAtCaret.Rect.X;
            var symbolRightEdge = symbolAtCaret.Rect.X + symbolAtCaret.Rect.Width;
            var distanceFromLeft = caretCenterX - symbolLeftEdge;
            var distanceFromRight = symbolRightEdge - caretCenterX;
            
            // When the caret centre lies well inside a wide space symbol, that space is taken to
            // stand for two spaces. One more space is inserted after the existing one, and the
            // caret goes between them. Example: a space at X=50 with Width=30, a caret centre of
            // 65 and a threshold of 6.6 give distances of 15 and 15, so the space is doubled.
            if (distanceFromLeft > tooBigSpaceThreshold && distanceFromRight > tooBigSpaceThreshold)
            {
                ocrText = ocrText.Insert(charCountBefore + 1, " ");
                return new OcrTextAndCaret(ocrText, charCountBefore + 1);
            }

            // Otherwise the caret snaps to the nearer edge of the space. It goes before the space
            // when closer to the left edge, and after it in all other cases, ties included.
            var closerToCharIndex = distanceFromLeft < distanceFromRight ? charCountBefore : charCountBefore + 1;
            return new OcrTextAndCaret(ocrText, closerToCharIndex);
        }

        var firstChar = orderedSymbols.First();
        var lastChar = orderedSymbols.Last();


        if (caretCenterX < firstChar.Rect.X)
        {
            // A wide gap before the first symbol adds a leading space, and the caret stays at 0,
            // before that space.
            if (firstChar.Rect.X - caretCenterX > tooBigSpaceThreshold)
            {
                ocrText = " " + ocrText;
                return new OcrTextAndCaret(ocrText, 0);
            }
            return new OcrTextAndCaret(ocrText, 0);
        }
        
        if (caretCenterX >= firstChar.Rect.X && caretCenterX <= firstChar.Rect.X + firstChar.Rect.Width)
        {
            var firstCharMidX = firstChar.Rect.X + (firstChar.Rect.Width / 2);
            // Only the left half of the first symbol returns here. A caret in its right half falls
            // through to the checks below.
            if (caretCenterX < firstCharMidX)
            {
                return new OcrTextAndCaret(ocrText, 0);
            }
        }

        if (caretCenterX > lastChar.Rect.X + lastChar.Rect.Width)
        {
            // A wide gap after the last symbol appends a space. ocrText.Length is read after the
            // append, so the caret lands after the new space.
            if (caretCenterX - (lastChar.Rect.X + lastChar.Rect.Width) > tooBigSpaceThreshold)
            {
                ocrText = ocrText + " ";
                return new OcrTextAndCaret(ocrText, ocrText.Length);
            }

            return new OcrTextAndCaret(ocrText, ocrText.Length);
        }

        
        if (caretCenterX >= lastChar.Rect.X && caretCenterX <= lastChar.Rect.X + lastChar.Rect.Width)
        {
            var lastCharMidX = lastChar.Rect.X + lastChar.Rect.Width / 2;
            
            if (caretCenterX >= lastCharMidX)
            {
                return new OcrTextAndCaret(ocrText, ocrText.Length);
            }
            
        }


        
        // Fallback: find the midpoint between symbols
        var closestIndex = 0;
        var minDist = double.MaxValue;
        

        // Every single-symbol case has already returned above, so at least one adjacent pair
        // exists here. Each pair's midpoint lies halfway between the left symbol's right edge and
        // the right symbol's left edge.
        for (int i = 0; i < orderedSymbols.Count - 1; i++)
        {
            var s1 = orderedSymbols[i];
            var s2 = orderedSymbols[i + 1];
            var mid = (s1.Rect.X + s1.Rect.Width + s2.Rect.X) / 2;
            var dist = Math.Abs(caretCenterX - mid);
            if (dist < minDist)
            {
                minDist = dist;
                closestIndex = i;
            }
        }
        

        // Place the caret between the two closest symbols
        int textIndex = orderedSymbols.Take(closestIndex + 1).Sum(s => s.Text.Length);
        // The caret index is the text length up to and including the left symbol of the closest
        // pair, which places the caret just after that symbol.
        return new OcrTextAndCaret(ocrText, textIndex);
    }
}
