using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static Mibevex.Sun.Shared.Constants;
using Mibevex.Sun.Shared.Utilities;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Control measurements
    /// </summary>
    public static class MeasurementFinder
    {
        /// <summary>
        /// Mapping for measurements
        /// </summary>
        public static readonly Dictionary<string, string> mesurements = FileReader.LoadJsonAsDictionary(ResourcePath.MEASUREMENT);
        /// <summary>
        /// Built once, on first use of the class, from the measurement resource mapping spoken form
        /// to abbreviation.
        /// </summary>
        public static string KeyPattern = Pattern.Build(mesurements);
        public static string ValuePattern = ValueBuilder(mesurements);

        /// <summary>
        /// Processes Measurements
        /// </summary>
        /// <param name="text">Text to be processed</param>
        /// <returns>Return a string with changes made</returns>
        public static string Process(string text, StringBuilder log = null)
        {
            var origText = text;

            // Numbers and misurements
            text = Regex.Replace(text, $"({Constants.Ones.Pattern})( milliard(er)?)? ({KeyPattern})", match =>
            {
                var res = Constants.Ones.TryGetValue(match.Groups[1]) + match.Groups[2].Value + " " + match.Groups[4].Value;
                // Singular time units and "tønde" keep their spelled-out number, so "et år" stays
                // as it is.
                if (res == "1 år" || res == "1 månede" || res == "1 uge" || res == "1 dag" || res == "1 tønde") // But don't replace em
                {
                    return match.Value;
                }
                return res;
            }, RegexOptions.IgnoreCase);

            // Numbers and abbreviations net volts
            text = Regex.Replace(text, $@"(\d+|\d+?½( million)?) ({KeyPattern})", match =>
            {
                // The key is looked up case-insensitively with Single, which throws if two keys
                // differ only by case.
                return match.Groups[1] + " " + mesurements.Single(x => x.Key.ToLower() == match.Groups[3].Value.ToLower()).Value;
            }, RegexOptions.IgnoreCase);

            // Numbers, billions and abbreviations
            text = Regex.Replace(text, $@"(\d+) milliard(er)? ({KeyPattern})", match =>
            {
                return match.Groups[1] + " mia. " + mesurements.Single(x => x.Key.ToLower() == match.Groups[3].Value.ToLower()).Value;
            }, RegexOptions.IgnoreCase);

            if (log != null && text != origText)
            {
                log.AppendLine($"Danish built-in measurement handler changed '{origText}' to '{text}'");
            }

            return text;
        }

        /// <summary>
        /// Creates a pattern out of the dictionary values
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="endOption">End part of the pattern</param>
        /// <returns>Alternation pattern of the values</returns>
        public static string ValueBuilder(Dictionary<string, string> dictionary, string endOption = @"")
        {
            IList<string> pattern = new List<string>();
            foreach (var item in dictionary)
            {
                var tmp = item.Value.ToString();
                // Dots and slashes are escaped, but other regex characters in values are not.
                tmp = tmp.Replace(".", @"\.");
                tmp = tmp.Replace("/", @"\/");
                pattern.Add(@"\b" + tmp + endOption);
            }
            return string.Join("|", pattern.ToArray());
        }
    }
}
