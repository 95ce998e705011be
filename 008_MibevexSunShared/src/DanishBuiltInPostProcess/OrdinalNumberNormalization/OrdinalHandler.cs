using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.OrdinalNumberNormalization
{
    /// <summary>
    /// Handles ordinal numbers written with letters and converts them into numbers written with digits
    /// </summary>
    public static class OrdinalHandler
    {
        private readonly static OrdinalFinder Finder = new OrdinalFinder();

        public static string Process(string text, StringBuilder log = null)
        {
            var reducedText = Finder.Process(text);
            // The joining and addition steps only run when the finder changed something; FindRange
            // always runs.
            if (reducedText != text)
            {
                reducedText = RemoveAndWord(reducedText);
                reducedText = OrdinalMath.AddNumbers(reducedText);
            }

            reducedText = OrdinalMath.FindRange(reducedText);

            if (log != null && text != reducedText)
            {
                log.AppendLine($"Danish built-in ordinal handling changed '{text}' to '{reducedText}'");
            }


            return reducedText;
        }

        public static string RemoveAndWord(string text)
        {
            text = Regex.Replace(text, @"(\d+) og (\d+)", match =>
            {
                var firstNumber = match.Groups[1].Value;
                var secondNumber = match.Groups[2].Value;

                // Digit strings of the same length are kept as a list, as in "2 og 3". A round
                // hundred followed by at most two digits is taken as parts of one number, so
                // "100 og 5" becomes "100 5" for AddNumbers.
                if (firstNumber.Length == secondNumber.Length || !Regex.IsMatch(firstNumber, @"^\d00$") || secondNumber.Length > 2)
                {
                    return match.Value;
                }
                return firstNumber + " " + secondNumber;
            });

            return text;
        }


    }
}
