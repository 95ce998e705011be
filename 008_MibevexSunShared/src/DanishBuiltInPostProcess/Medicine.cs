/*
 * Shortens spoken medicine concentrations with three case-sensitive replacements. Each takes a
 * count, either a word from Ones.Pattern or one digit, and passes it through Ones.TryGetValue. It
 * then appends the short unit, so '<count> milligram per gram' becomes '<value> mg/g'.
 */
using System.Text;
using System.Text.RegularExpressions;
using static Mibevex.Sun.Shared.Constants;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Control medicine concentrations
    /// </summary>
    public static class Medicine
    {
        /// <summary>
        /// Processes medicine concentrations
        /// </summary>
        /// <param name="text">Text to be processed</param>
        /// <returns>Return a string with changes made</returns>
        public static string Process(string text, StringBuilder log = null)
        {
            var origText = text;

            // The word 'mikrogram' itself is kept; only 'per milliliter' shortens to '/ml'.
            text = Regex.Replace(text, $@"({Ones.Pattern}|\d) mikrogram per milliliter", match =>
            {
                return Ones.TryGetValue(match.Groups[1]) + " mikrogram/ml";
            });
            text = Regex.Replace(text, $@"({Ones.Pattern}|\d) milligram per milliliter", match =>
            {
                return Ones.TryGetValue(match.Groups[1]) + " mg/ml";
            });
            // Runs after the per-milliliter rule, which has already rewritten any 'milligram per
            // milliliter' text.
            text = Regex.Replace(text, $@"({Ones.Pattern}|\d) milligram per gram", match =>
            {
                return Ones.TryGetValue(match.Groups[1]) + " mg/g";
            });
            

            if (log != null && text != origText)
            {
                log.AppendLine($@"Danish built-in medicine [Enabled] changed '{origText}' to '{text}'");
            }

            return text;
        }
    }
}
