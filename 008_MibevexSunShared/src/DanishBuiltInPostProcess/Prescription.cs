/*
 * Turns the word "gange" followed by a count, as in "gange 3", into "x 3", and logs the change
 * when a log is given.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public static class Prescription
    {
        public static string Process(string text, StringBuilder log = null)
        {
            // Whole word only, so a longer word ending in "gange" is left alone.
            string result = Regex.Replace(text, $@"\bgange\b (\d+|{Constants.Ones.Pattern})", match =>
            {
                return "x " + Constants.Ones.TryGetValue(match.Groups[1]);
            });

            if (log != null && text != result)
            {
                log.AppendLine($"Danish built-in prescription (medicinkoncentration) [Enabled] changed '{text}' to '{result}'");
            }

            return result;
        }
    }
}
