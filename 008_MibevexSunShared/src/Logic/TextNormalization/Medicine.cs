/*
 * Shortens three spoken dose units after a number: "mikrogram per milliliter", "milligram per
 * milliliter" and "milligram per gram" become "mikrogram/ml", "mg/ml" and "mg/g".
 */
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class Medicine
    {
        public static string Process(string text)
        {
            // The number is a Ones word or one digit. With several digits only the last is inside
            // the match, and the earlier digits are left untouched in front.
            text = Regex.Replace(
                text, // input
                "(" + Constants.Ones.Pattern + "|\\d) mikrogram per milliliter", // match all
                match => Constants.Ones.TryGetValue(match.Groups[1]) + " mikrogram/ml"); // replace

            text = Regex.Replace(
                text, // input
                "(" + Constants.Ones.Pattern + "|\\d) milligram per milliliter", // match all
                match => Constants.Ones.TryGetValue(match.Groups[1]) + " mg/ml"); // replace

            text = Regex.Replace(
                text, // input
                "(" + Constants.Ones.Pattern + "|\\d) milligram per gram", // match all
                match => Constants.Ones.TryGetValue(match.Groups[1]) + " mg/g"); // replace
            return text;
        }
    }
}
