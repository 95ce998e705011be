/*
 * Groups the accepted OCR symbols with the ignored ones and their reasons.
 */
namespace Mibevex.Sun.TextBoxReader.Ocr;

public class OcrParsedSymbols
{
    public List<OcrSymbols> Symbols {get;set;} = new();
    public List<IgnoredOcrSymbols> IgnoredOcrSymbols {get;set;} = new();
}
