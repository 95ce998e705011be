/*
 * Gathers abbreviations from a text resource, from the measurement values that end in a dot, and
 * from any list the caller passes in. It then joins them into one alternation string in pattern.
 * The constructor does all of this, so pattern is ready once an instance exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Mibevex.Sun.Shared.Constants;
using Mibevex.Sun.Shared.Utilities;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public class AbbreviationFinder
    {
        private readonly List<string> Abbreviations;
        public string pattern;

        public AbbreviationFinder(IList<string> additionalAbbreviations = null)
        {
            Abbreviations = FileReader.LoadTxtToList(ResourcePath.ABBREVIATION);
            var tmp = FileReader.LoadJsonAsDictionary(ResourcePath.MEASUREMENT).Values.Where(x => Regex.IsMatch(x, @"\.$")).Distinct().ToList();
            Abbreviations.AddRange(tmp);

            if (additionalAbbreviations != null)
            {
                Abbreviations.AddRange(additionalAbbreviations);
            }

            PatternBuilder();
        }

        /// <summary>
        /// Get list of abbreviations
        /// </summary>
        /// <returns>List with all the abbreviations this class found</returns>
        public IList<string> Getlist()
        {
            // Returns the internal list itself, so later changes to it show up here but do not
            // rebuild pattern.
            return Abbreviations;
        }

        private void PatternBuilder()
        {
            pattern = string.Join("|", Abbreviations);
        }
    }
}
