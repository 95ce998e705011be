/*
 * Tidies dictated text in four kinds of step. It swaps tag words for the values in a JSON
 * resource, and capitalises words after sentence ends unless an abbreviation precedes them. It
 * removes spaces around punctuation, brackets, hyphens and newlines, and then turns underscores
 * into spaces. Process runs these in that order and logs once if the text changed. The tag pattern
 * is a static field rebuilt by every constructor, so all instances match with the pattern of the
 * most recently built one.
 */
using Mibevex.Sun.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public class TagHandler : Finder
    {
        private readonly AbbreviationFinder abbreviation;
        private readonly Dictionary<string, string> values;
        private static string pattern;

        public TagHandler(IList<string> additionalAbbreviations = null)
        {
            this.values = FileReader.LoadJsonAsDictionary(Constants.ResourcePath.TAGS);
            PatternBuilder();

            this.abbreviation = new AbbreviationFinder(additionalAbbreviations);
        }

        public override string Process(string text, StringBuilder log = null)
        {
            string original = text;

            text = FormatTags(text);
            text = CapitalizeLetters(text);
            text = RemoveWhitespaceBefore(text);
            text = RemoveWhitespaceAfter(text);
            text = RemoveWhitespaceAround(text);
            text = RemoveUnderscores(text);

            if (log != null && text != original)
            {
                log.AppendLine($"Danish built-in tags handler changed '{original}' to '{text}'");
            }

            return text;
        }

        public override void PatternBuilder()
        {
            StringBuilder builder = new StringBuilder();
            bool firstPattern = true;

            foreach (KeyValuePair<string, string> pair in values)
            {
                if (firstPattern)
                {
                    firstPattern = false;
                }
                else
                {
                    builder.Append("|");
                }

                // Keys beginning with "@" go in as they are, and others are wrapped in \b so they
                // match whole words only. Keys are not escaped, so they act as regex.
                if (pair.Key.StartsWith("@"))
                {
                    builder.Append(pair.Key);
                }
                else
                {
                    builder.Append(@"\b" + pair.Key + @"\b");
                }
            }

            pattern = builder.ToString();
        }

        public static string RemoveUnderscores(string text)
        {
            // An underscore stays when a run of word characters or underscores after it reaches a
            // "#". So "a_b" becomes "a b", but "a_b#" is unchanged.
            return Regex.Replace(text, @"_(?![\w_]*#)", " ");
        }

        public string FormatTags(string text)
        {
            text = Regex.Replace(text, pattern, match =>
                {
                    // The matched text must equal a key exactly; Single throws when no key is
                    // equal.
                    return values.Single(x => x.Key == match.ToString()).Value;
                }
            );
            return text;
        }

        public string CapitalizeLetters(string text)
        {
            // Group 1 is the sentence end: a word ending in ?, !, ., : or … plus a space, or a
            // newline. Group 3 is the next word character, optionally after "( " or "[ ". "slut.
            // det" becomes "slut. Det" unless the word ending in the punctuation matches the
            // abbreviation pattern.
            text = Regex.Replace(text, @"(([^\s]+)?[?!.:…] |\n\s?)(([([] )?\w)", match =>
                {
                    var sentenceStart = match.Groups[1].Value;
                    var firstWordCharacter = match.Groups[3].Value;
                    if (!Regex.IsMatch(sentenceStart.TrimEnd(), abbreviation.pattern))
                    {
                        return sentenceStart + Regex.Replace(firstWordCharacter, @"^(\W+)?(\w{1})", m => m.Groups[1].Value + m.Groups[2].Value.ToUpper());
                    }
                    return sentenceStart + firstWordCharacter;
                }
            );
            return text;
        }

        public static string RemoveWhitespaceBefore(string text)
        {
            // Convert ½ before converting any other whitespace
            text = Regex.Replace(text, $@"({Constants.Ones.Pattern}|\d+) ½( 1000000)?( milliard(er)?)?( krone(r)?)?", match =>
            {
                string returnText = Constants.Ones.TryGetValue(match.Groups[1]) + @"½";
                if (match.Groups[2].Success)
                {
                    returnText += " million";
                }

                if (match.Groups[3].Success)
                {
                    returnText += match.Groups[3].Value;
                }

                // With krone or kroner after it, the half becomes a decimal: "2 ½ kroner" gives
                // "2,5 kroner". With " 1000000" and no krone it gives "2½ million".
                if (match.Groups[5].Value != "")
                {
                    returnText += match.Groups[5].Value;
                    returnText = Regex.Replace(returnText, @"½", ",5");
                }
                
                return returnText;
            });

            // Then whitespace before closing punctuation is dropped, so "hej ." becomes "hej.".
            return Regex.Replace(text, @"\s([-\],.!?:;…)/”«])", "$1");
        }

        public static string RemoveWhitespaceAfter(string text)
        {
            text = Regex.Replace(text, @"([\[»“(/])\s", "$1");
            // A space after a hyphen goes unless "og" or "eller" follows, so "e- mail" becomes
            // "e-mail" but "syv- og" stays.
            return Regex.Replace(text, @"(-) (?!(og|eller))", "$1");
        }

        public static string RemoveWhitespaceAround(string text)
        {
            return Regex.Replace(text, @" ?(\n+) ?", "$1");
        }
    }
}
