/*
 * Helpers for normalizing Danish ordinals: AddNumbers joins a round hundreds number with the
 * ordinal after it, and FindRange rewrites an ordinal range before a month as "X-N. month", using
 * a CSV-loaded lookup for spelled ordinals.
 */
using Mibevex.Sun.Shared.Utilities;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.OrdinalNumberNormalization
{
    public static class OrdinalMath
    {
        private static readonly Dictionary<string, string> dictionary = FileReader.LoadCsv(Constants.ResourcePath.ORDINAL_ONE);

        public static string AddNumbers(string text)
        {
            // "200 5." becomes "205." (a zero is added for a one-digit ordinal) and "300 12."
            // becomes "312.".
            text = Regex.Replace(text, @"\b(\d)00\b (\d{1,2}\.)", delegate (Match match)
            {
                var first = match.Groups[1].Value;
                var second = match.Groups[2].Value;
                if (second.Length == 2)
                {
                    return first + "0" + second;
                }
                else
                {
                    return first + second;
                }
            });

            return text;
        }

        public static string FindRange(string text)
        {
            // " den" is dropped, and group 3 keeps its trailing space before the month.
            return Regex.Replace(text, @"(\d+\.|" + Constants.Ordinal.Pattern + @") til( den)? (\d+\. )(" + Constants.MONTH_PATTERN + ")", delegate (Match match)
            {
                return TryGetValue(match.Groups[1].Value) + "-" + match.Groups[3].Value + match.Groups[4].Value;
            });
        }

        public static string TryGetValue(string word)
        {
            // Words not in the table are returned unchanged.
            if (!dictionary.TryGetValue(word, out string output))
            {
                return word;
            }
            else
            {
                return output;
            }
        }
    }
}
