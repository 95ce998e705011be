/*
 * Converts Danish spelled-out cardinal numbers in a text into digit tokens, using four lookup
 * tables loaded from CSV resources and turned into regex patterns when the class is first used.
 * Process applies the replacements in a fixed order: thousands, hundreds, tens, ones, then
 * millions. Each table replacement lowercases the match and looks it up with Single, so a match
 * with no key in its table throws. The result keeps the digits as separate space-separated tokens,
 * which later steps merge into whole numbers.
 */
using Mibevex.Sun.Shared.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.Number
{
    public static class NumberFinder
    {
        /// <summary>
        /// Keys are matched against the lowercased regex match, so only lowercase keys can ever be
        /// found by the lookups below.
        /// </summary>
        private static readonly Dictionary<string, string> tiere = FileReader.LoadCsv(Constants.ResourcePath.CARDINAL_TEN);
        private static readonly Dictionary<string, string> hundrede = FileReader.LoadCsv(Constants.ResourcePath.CARDINAL_HUNDRED);
        private static readonly Dictionary<string, string> tusind = FileReader.LoadCsv(Constants.ResourcePath.CARDINAL_THOUSIND);
        private static readonly Dictionary<string, string> million = FileReader.LoadCsv(Constants.ResourcePath.CARDINAL_MILLION);

        private static readonly string tensPattern = Pattern.Build(tiere, @"\b");
        private static readonly string hundredsPattern = Pattern.Build(hundrede, @"\b");
        /// <summary>
        /// The optional trailing "e" lets the inflected "tusinde" form match; ReplaceThousinds
        /// folds it back to "tusind" before the lookup.
        /// </summary>
        private static readonly string thousandsPattern = Pattern.Build(tusind, @"e?\b");
        private static readonly string millionPattern = Pattern.Build(million, @"\b");

        /// <summary>
        /// ReplaceMillions runs after ReplaceOnes, so a ones word in front of "million" is already
        /// a digit when its first regex looks for "\d million".
        /// </summary>
        public static string Process(string text)
        {
            text = ReplaceThousinds(text);
            text = ReplaceHundreds(text);
            text = ReplaceTens(text);
            text = ReplaceOnes(text);
            text = ReplaceMillions(text);
            return text;
        }

        public static string ReplaceOnes(string text)
        {
            // A zero word followed by a ones word becomes one token: "0" plus the ones word's
            // lookup value, giving a leading-zero pair.
            text = Regex.Replace(text, @"(" + Constants.ZERO + @") (" + Constants.Ones.Pattern + @")", delegate (Match match)
            {
                return "0" + Constants.Ones.TryGetValue(match.Groups[2]);
            }, RegexOptions.IgnoreCase);

            // A three-digit number followed by a ones word, with or without " og" between them,
            // keeps the number and drops the "og", leaving "<number> <value>" for later merging.
            text = Regex.Replace(text, @"(\d{3})( og)? (" + Constants.Ones.Pattern + @")", delegate (Match match)
            {
                return match.Groups[1].Value + " " + Constants.Ones.TryGetValue(match.Groups[3]);
            }, RegexOptions.IgnoreCase);

            return text;
        }

        public static string ReplaceTens(string text)
        {
            // Single throws InvalidOperationException if the lowercased match is not a key in the
            // tens table.
            return Regex.Replace(text, tensPattern, match => tiere.Single(x => x.Key == match.Value.ToLower()).Value, RegexOptions.IgnoreCase);
        }

        public static string ReplaceHundreds(string text)
        {
            return Regex.Replace(text, hundredsPattern, delegate (Match match)
            {
                var spelling = match.ToString().ToLower();
                return hundrede.Single(x => x.Key == spelling).Value;
            }, RegexOptions.IgnoreCase);
        }

        public static string ReplaceThousinds(string text)
        {
            return Regex.Replace(text, thousandsPattern, delegate (Match match)
            {
                var spelling = match.ToString().ToLower();
                if (spelling.Contains("tusinde"))
                {
                    // Both spellings share one table key this way, so the table needs only the
                    // "tusind" form.
                    spelling = Regex.Replace(spelling, "tusinde", "tusind");
                }
                return tusind.Single(x => x.Key == spelling).Value.ToString();
            }, RegexOptions.IgnoreCase);
        }

        public static string ReplaceMillions(string text)
        {
            // A digit or the @en_halv# marker before a million word gets " 1000000" in place of
            // the word, e.g. "3 millioner" becomes "3 1000000", which NumberMath.CombineNumbers
            // later turns into 3000000.
            text = Regex.Replace(text, @"(\d|@en_halv#) (millioner|million)\b", @"$1 1000000", RegexOptions.IgnoreCase);

            // Million words with no digit or marker in front are looked up in the million table
            // instead.
            return Regex.Replace(text, millionPattern, delegate (Match match)
            {
                return million.Single(x => x.Key == match.Value.ToLower()).Value;
            }, RegexOptions.IgnoreCase);
        }
    }
}
