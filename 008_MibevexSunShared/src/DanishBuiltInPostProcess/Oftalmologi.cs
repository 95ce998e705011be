/*
 * Applies ophthalmology-specific rewrites: process runs Procentage, then Prolene, and logs any
 * change. Size is not in that chain and must be called on its own. Every rewrite sends its count
 * groups through Ones.TryGetValue.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using static Mibevex.Sun.Shared.Constants;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Ophthalmology specific post processing
    /// </summary>
    public static class Oftalmologi
    {
        public static string process(string text, StringBuilder log = null)
        {
            var origText = text;

            text = Procentage(text);
            text = Prolene(text);

            if (log != null && text != origText)
            {
                log.AppendLine($"Danish built-in Oftalmologi [Enabled] changed '{origText}' to '{text}'");
            }

            return text;
        }

        public static string Procentage(string text)
        {
            // A single digit or number word before ' procent' becomes that value followed directly
            // by '%', with no space.
            return Regex.Replace(text, $@"(\d|{Ones.Pattern}) procent", match =>
            {
                return Ones.TryGetValue(match.Groups[1]) + "%";
            });
        }

        public static string Prolene(string text)
        {
            // Matches a spoken decimal with spaces around the dot, ignoring case. The output joins
            // both parts with a comma and drops the word 'prolene'.
            return Regex.Replace(text, $@"({Ones.Pattern}|\d+) (\.) (\d+|{Ones.Pattern}) prolene", match =>
            {
                return Ones.TryGetValue(match.Groups[1]) + "," + Ones.TryGetValue(match.Groups[3]);
            }, RegexOptions.IgnoreCase);
        }

        public static string Size(string text)
        {
            // Comparisons become '>' or '<' placed directly before the value, with no space.
            text = Regex.Replace(text, $@"større end (\d|{Ones.Pattern})", match =>
            {
                return ">" + Ones.TryGetValue(match.Groups[1]);
            });
            text = Regex.Replace(text, $@"mindre end (\d|{Ones.Pattern})", match =>
            {
                return "<" + Ones.TryGetValue(match.Groups[1]);
            });
            return text;
        }
    }
}
