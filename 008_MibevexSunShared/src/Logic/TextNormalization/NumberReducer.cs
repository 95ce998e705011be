/*
 * Shortens spoken large amounts. "cirka N" becomes "ca. N", then ProcessBillions and
 * ProcessMillions turn milliard and million amounts into digits. Before a unit value taken from
 * MeasurementFinder's patterns, the amount is written with "mia." or "mio.".
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class NumberReducer
    {
        public static string Process(string text)
        {
            text = Regex.Replace(text, @"cirka (\d+)", "ca. $1");
            text = ProcessBillions(text);
            text = ProcessMillions(text);
            return text;
        }

        public static string ProcessMillions(string text)
        {
            // 1 ½ million => 1½ million
            text = Regex.Replace(text, "(" + Constants.Ones.Pattern + ") en halv million(er)?",
                match => Constants.Ones.TryGetValue(match.Groups[1]) + "½ million");

            //1½ million kr
            text = Regex.Replace(text, "\\b(\\d+?½) million (" + MeasurementFinder.ValuePattern + ")",
                match => match.Groups[1].Value + " mio. " + match.Groups[2].Value);
            //1,5 million kr || en halv million kr
            text = Regex.Replace(text, "\\b(\\d+?,5|en halv) million \\b(danske kroner|svenske kroner|norske kroner|kroner|krone|euro|dollars|dollar)\\b",
                match =>
                {
                    // For "en halv", the number is written as "½". The currency word is then
                    // swapped for its measurement value, which requires that word to be a key in
                    // the dictionary.
                    if (match.Groups[1].Value == "en halv")
                    {
                        return "½" + " mio. " + MeasurementFinder.mesurements.Single(x => x.Key.ToLower() == match.Groups[2].Value.ToLower()).Value;
                    }
                    return match.Groups[1].Value + " mio. " + MeasurementFinder.mesurements.Single(x => x.Key.ToLower() == match.Groups[2].Value.ToLower()).Value;
                });

            //½ 10^6 -> ½ million
            text = Regex.Replace(text, @"½ 10{6}\b(?![\w.|\w,])", "½ million");

            // Matches one to three digits followed by exactly six zeros and not by a letter,
            // digit, '.' or ',', as in "25000000". With a unit value after it, the number becomes
            // "25 mio. <unit>". Without one, "1000000" becomes "en million" and any other such
            // number "N millioner".
            return Regex.Replace(text, @"\b(\d{1,3})0{6}\b(?![\w.|\w,])( (" + MeasurementFinder.ValuePattern + ")(?!\\w))?",
                match =>
                {
                    if (match.Groups[3].Success)
                    {
                        return match.Groups[1].Value + " mio. " + match.Groups[3].Value;
                    }

                    if (match.Groups[1].Value == "1")
                    {
                        return "en million";
                    }
                    return match.Groups[1].Value + " millioner";
                });
        }

        public static string ProcessBillions(string text)
        {
            text = Regex.Replace(text, "(" + Constants.Ones.Pattern + ")( milliard(er)?)",
                match => Constants.Ones.TryGetValue(match.Groups[1]) + match.Groups[2].Value);

            // Group 4 holds the space and the unit value, so "3 milliarder <unit>" becomes "3 mia.
            // <unit>"; without a unit the match is returned unchanged.
            return Regex.Replace(text, @"\b(\d{1,3})( milliard(er)?)( (" + MeasurementFinder.ValuePattern + ")(?!\\S))?",
                match =>
                {
                    if (match.Groups[4].Success)
                    {
                        return match.Groups[1].Value + " mia." + match.Groups[4].Value;
                    }
                    return match.Groups[1].Value + match.Groups[2].Value;
                });
        }
    }
}
