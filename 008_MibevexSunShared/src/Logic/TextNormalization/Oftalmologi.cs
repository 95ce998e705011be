/*
 * Applies ophthalmology shorthand. process turns "N procent" into "N%" and a spoken "A . B
 * prolene" into the two numbers joined by a comma. Size, which process does not call, turns
 * "større end" and "mindre end" before a number into ">" and "<".
 */
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class Oftalmologi
    {
        public static string process(string text)
        {
            text = Procentage(text);
            text = Prolene(text);
            return text;
        }

        public static string Procentage(string text)
        {
            // Only a Ones word or a single digit is matched before "procent".
            return Regex.Replace(text, "(\\d|" + Constants.Ones.Pattern + ") procent", match => Constants.Ones.TryGetValue(match.Groups[1]) + "%");
        }

        public static string Prolene(string text)
        {
            return Regex.Replace(text, "(" + Constants.Ones.Pattern + "|\\d+) (\\.) (\\d+|" + Constants.Ones.Pattern + ") prolene",
                match => Constants.Ones.TryGetValue(match.Groups[1]) + "," + Constants.Ones.TryGetValue(match.Groups[3]), RegexOptions.IgnoreCase);
        }

        public static string Size(string text)
        {
            text = Regex.Replace(text, "større end (\\d|" + Constants.Ones.Pattern + ")", match => ">" + Constants.Ones.TryGetValue(match.Groups[1]));
            return Regex.Replace(text, "mindre end (\\d|" + Constants.Ones.Pattern + ")", match => "<" + Constants.Ones.TryGetValue(match.Groups[1]));
        }
    }
}
