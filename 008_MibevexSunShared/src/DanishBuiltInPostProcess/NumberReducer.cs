using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Converts text into numbers as well as double forms into millions, bllions and so forth.
    /// </summary>
    /// <remarks>
    /// All functions in this file operate from the bottom up. Meaning that the regex shorthands must appear in
    /// the same order as they are used in code.
    /// </remarks>
    public static class NumberReducer
    {
        /// <summary>
        /// Converts text into numbers as well as double forms into millions, bllions and so forth.
        /// </summary>
        public static string Process(string text, StringBuilder log = null)
        {
            var origText = text;

            // Only an exact lowercase "cirka" before digits is shortened.
            text = Regex.Replace(text, "cirka (\\d+)", "ca. $1");

            // Billions must run before millions, as the class remarks require.
            text = ProcessBillions(text);

            text = ProcessMillions(text);

            if (log != null && text != origText)
            {
                log.AppendLine($"Danish built-in number reducer changed '{origText}' to '{text}'");
            }

            return text;
        }

        // *** Millions ***
        public static string ProcessMillions(string text)
        {
            // For example, "to en halv million" becomes "2½ million".
            text = Regex.Replace(text, $@"({Constants.Ones.Pattern}) en halv million(er)?", match =>
            {
                return Constants.Ones.TryGetValue(match.Groups[1]) + "½ million";
            });
            text = Regex.Replace(text, $@"\b(\d+?½) million ({MeasurementFinder.ValuePattern})", match =>
            {
                return match.Groups[1].Value + " mio. " + match.Groups[2].Value;
            });
            text = Regex.Replace(text, $@"\b(\d+?,5|en halv) million \b(danske kroner|svenske kroner|norske kroner|kroner|krone|euro|dollars|dollar)\b", match =>
            {
                var val = match.Groups[1].Value;
                if(match.Groups[1].Value == "en halv")
                {
                    val = "½";
                }
                return val + " mio. " + MeasurementFinder.mesurements.Single(x => x.Key.ToLower() == match.Groups[2].Value.ToLower()).Value;
            });
            // Turns "½ 1000000" into "½ million", unless a word character, dot or comma follows.
            text = Regex.Replace(text, @"½ 10{6}\b(?![\w.|\w,])", "½ million");
            // One to three digits followed by six zeros: 3000000 becomes "3 millioner", 1000000
            // becomes "en million", and "3000000 kr." becomes "3 mio. kr.".
            return Regex.Replace(text, $@"\b(\d{{1,3}})0{{6}}\b(?![\w.|\w,])( ({MeasurementFinder.ValuePattern})(?!\w))?", match => !match.Groups[3].Success
                                    ? (match.Groups[1].Value == "1" ? "en million" : match.Groups[1].Value + " millioner")
                                    : (match.Groups[1].Value + " mio. " + match.Groups[3].Value));
        }

        // * Billions ***

        public static string ProcessBillions(string text)
        {
            text = Regex.Replace(text, $"({Constants.Ones.Pattern})( milliard(er)?)", match =>
            {
                return Constants.Ones.TryGetValue(match.Groups[1]) + match.Groups[2].Value;
            });
            // For example, "2 milliarder kr." becomes "2 mia.kr.". Note that no space is inserted
            // after "mia.".
            return Regex.Replace(text, $@"\b(\d{{1,3}})( milliard(er)?)( ({MeasurementFinder.ValuePattern})(?!\S))?", match => !match.Groups[4].Success
                                    ? (match.Groups[1].Value + match.Groups[2].Value)
                                    : (match.Groups[1].Value + " mia." + match.Groups[4].Value));
        }
    }
}
