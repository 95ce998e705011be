/*
 * An OCR symbol that was set aside, paired with the reason given.
 */
namespace Mibevex.Sun.TextBoxReader.Ocr;

public record IgnoredOcrSymbols(string Reason, OcrSymbols Symbol);
