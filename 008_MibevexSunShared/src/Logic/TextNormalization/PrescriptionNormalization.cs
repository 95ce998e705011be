/*
 * Rewrites "gange" followed by a number, given as digits or a Ones word, into "x" followed by the
 * converted number, for prescription dosages.
 */
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class PrescriptionNormalization
    {
        public static string Process(string text)
        {
            return Regex.Replace(
                text, // input
                @"\bgange\b (\d+|" + Constants.Ones.Pattern + ")", // match all
                match => "x " + Constants.Ones.TryGetValue(match.Groups[1])); // replace
        }
    }
}
