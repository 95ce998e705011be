/*
 * Normalizes tagged text in a fixed sequence of regex passes. Tags loaded from a JSON resource are
 * swapped for their values, and letters after sentence-ending punctuation or line breaks are
 * capitalized. Stray spaces around punctuation, brackets, hyphens and newlines are removed, and
 * underscores become spaces. The constructor must build the tag pattern before Process can use it.
 * Because that pattern is a static field, each new instance rebuilds it for every instance.
 */
using System.Collections.Generic;
using static Mibevex.Sun.Shared.Constants;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mibevex.Sun.Shared.Utilities;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class TagHandler : Finder
    {
        private readonly AbbreviationFinder abbreviation;
        private readonly Dictionary<string, string> values;
        private static string pattern;

        public TagHandler(IList<string> additionalAbbreviations = null)
        {
            values = FileReader.LoadJsonAsDictionary(Constants.ResourcePath.TAGS);
            PatternBuilder();
            abbreviation = new AbbreviationFinder(additionalAbbreviations);
        }

        public override string Process(string text)
        {
            text = FormatTags(text);
            text = CapitalizeLetters(text);
            text = RemoveWhitespaceBefore(text);
            text = RemoveWhitespaceAfter(text);
            text = RemoveWhitespaceAround(text);
            text = RemoveUnderscores(text);

            return text;
        }

        public override void PatternBuilder()
        {
            var sb = new StringBuilder();
            var isFirst = true;
            foreach (var item in values)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    sb.Append("|");
                }

                // Keys beginning with @ are inserted without word boundaries, because a \b before
                // a non-word character like @ would require a word character in front of it. Other
                // keys are wrapped in \b. Keys go in unescaped, so they act as regex fragments.
                if (item.Key.StartsWith("@"))
                {
                    sb.Append(item.Key);
                }
                else
                {
                    sb.Append("\\b" + item.Key + "\\b");
                }
            }

            pattern = sb.ToString();
        }

        public static string RemoveUnderscores(string text)
        {
            return Regex.Replace(
                text,
                @"_(?![\w_]*#)",
                " ");
        }

        public string FormatTags(string text)
        {
            text = Regex.Replace(
                text,
                pattern,
                (Match match) =>
                    values.Single(x => x.Key == match.ToString()).Value);

            return text;
        }

        public string CapitalizeLetters(string text)
        {
            text = Regex.Replace(
                text,
                @"(([^\s]+)?[?!.:…] |\n\s?)(([([] )?\w)", 
                (Match match) =>
                {
                    var first = match.Groups[1].Value;
                    var second = match.Groups[3].Value;

                    // Capitalization is skipped when the trimmed text before the space matches the
                    // abbreviation pattern, so a period ending an abbreviation does not start a
                    // sentence. Otherwise the first word character after an optional "( " or "[ "
                    // is uppercased. For example, "slutt. det" becomes "slutt. Det".
                    if (!Regex.IsMatch(first.TrimEnd(), abbreviation.pattern))
                    {
                        return first + Regex.Replace(second, @"^(\W+)?(\w{1})",
                            (Match m) => m.Groups[1].Value + m.Groups[2].Value.ToUpper());
                    }

                    return first + second;
                });
            return text;
        }

        public static string RemoveWhitespaceBefore(string text)
        {
            text = Regex.Replace(
                text,
                $@"({Ones.Pattern}|\d+) ½( 1000000)?( milliard(er)?)?( krone(r)?)?",
                (Match match) =>
                {

                    // Group 1 is the number, group 2 is " 1000000", group 3 is " milliard" or "
                    // milliarder", and group 5 is " krone" or " kroner". With a currency word the
                    // ½ turns into ",5". So a matched "2 ½ kroner" yields what Ones.TryGetValue
                    // returns for "2", followed by ",5 kroner".
                    var numberString = Ones.TryGetValue(match.Groups[1]) + "½";

                    if (match.Groups[2].Success)
                    {
                        numberString += " million";
                    }

                    if (match.Groups[3].Success)
                    {
                        numberString += match.Groups[3].Value;
                    }

                    if (match.Groups[5].Value != "")
                    {
                        numberString += match.Groups[5].Value;
                        numberString = Regex.Replace(
                            numberString,
                            @"½",
                            ",5");
                    }

                    return numberString;
                });

            return Regex.Replace(
                text,
                @"\s([-\],.!?:;…)/”«])",
                @"$1");
        }

        public static string RemoveWhitespaceAfter(string text)
        {
            text = Regex.Replace(
                text,
                @"([\[»“(/])\s",
                @"$1");

            return Regex.Replace(
                text,
                @"(-) (?!(og|eller))",
                @"$1");
        }

        public static string RemoveWhitespaceAround(string text)
        {
            return Regex.Replace(
                text,
                @" ?(\n+) ?",
                @"$1");
        }
    }
}
