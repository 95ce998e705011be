/*
 * Records for one recognised OCR symbol and for FindCaret's text-and-caret result.
 */
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public record OcrSymbols(String Text, Rect Rect, float Confidence);

public record OcrTextAndCaret(string ocrText, int caretIndex);
