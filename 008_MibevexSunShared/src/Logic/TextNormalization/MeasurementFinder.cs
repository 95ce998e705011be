/*
 * Replaces a spoken unit after a number with its abbreviation from the measurement resource. The
 * dictionary and both patterns are static fields built once at type initialization in declaration
 * order, so mesurements must stay declared above KeyPattern and ValuePattern. Process first turns
 * number words before a unit into digits, then swaps the unit for its dictionary value.
 */
using Mibevex.Sun.Shared.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class MeasurementFinder
    {
        public static readonly Dictionary<string, string> mesurements = FileReader.LoadJsonAsDictionary(Constants.ResourcePath.MEASUREMENT);

        public static string KeyPattern = Pattern.Build(mesurements, @"\b");
        public static string ValuePattern = ValueBuilder(mesurements);

        public static string Process(string text)
        {
            // A Ones word, optionally followed by "milliard(er)", before a unit key becomes
            // digits. The listed "1 ..." phrases keep their original wording instead.
            text = Regex.Replace(text, "(" + Constants.Ones.Pattern + ")( milliard(er)?)? (" + KeyPattern + ")", match =>
            {
                var foundValue = Constants.Ones.TryGetValue(match.Groups[1]) + match.Groups[2].Value + " " + match.Groups[4].Value;
                if (foundValue == "1 år" ||
                    foundValue == "1 månede" ||
                    foundValue == "1 uge" ||
                    foundValue == "1 dag" ||
                    foundValue == "1 tønde"
                    )
                {
                    return match.Value;
                }
                return foundValue;
            }, RegexOptions.IgnoreCase);

            // The lookup uses Single and ignores case, so keys must not repeat once lowercased, or
            // this throws. The rule handles plain numbers and half forms such as "2½ million".
            text = Regex.Replace(text, @"(\d+|\d+?½( million)?) (" + KeyPattern + ")", match => match.Groups[1].Value + " " + mesurements.Single(x => x.Key.ToLower() == match.Groups[3].Value.ToLower()).Value, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"(\d+) milliard(er)? (" + KeyPattern + ")", match => match.Groups[1].Value + " mia. " + mesurements.Single(x => x.Key.ToLower() == match.Groups[3].Value.ToLower()).Value, RegexOptions.IgnoreCase);

            return text;
        }

        /// <summary>
        /// Escapes only '.' and '/' in each value, puts a word boundary before it and endOption
        /// after it, and returns all values as one alternation.
        /// </summary>
        public static string ValueBuilder(Dictionary<string, string> dictionary, string endOption = "")
        {
            IList<string> preValue = new List<string>();
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                string altered = item.Value.Replace(".", @"\.");
                altered = altered.Replace("/", @"\/");
                preValue.Add(@"\b" + altered + endOption);
            }
            return string.Join("|", preValue.ToArray());
        }
    }
}
