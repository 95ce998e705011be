/*
 * Builds one "|"-joined pattern from three sources: the abbreviation resource file, the
 * measurement values that end in a dot (deduplicated among themselves) and any entries the caller
 * passes in. The pattern is built once, at the end of the constructor.
 */
using Mibevex.Sun.Shared.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class AbbreviationFinder
    {
        private readonly List<string> Abbreviations;
        public string pattern;

        public AbbreviationFinder(IList<string> additionalAbbreviations = null)
        {
            Abbreviations = FileReader.LoadTxtToList(Constants.ResourcePath.ABBREVIATION);
            IList<string> measuresAbbreviations = FileReader
                .LoadJsonAsDictionary(Constants.ResourcePath.MEASUREMENT)
                .Values
                .Where(x => Regex.IsMatch(x, @"\.$")).Distinct().ToList();
            Abbreviations.AddRange(measuresAbbreviations);
            if (additionalAbbreviations != null)
            {
                Abbreviations.AddRange(additionalAbbreviations);
            }
            PatternBuilder();
        }

        /// <summary>
        /// Returns the list itself; entries added through it do not reach pattern, which is not
        /// rebuilt.
        /// </summary>
        public IList<string> getlist()
        {
            return Abbreviations;
        }

        private void PatternBuilder()
        {
            pattern = string.Join("|", Abbreviations);
        }
    }
}
