/*
 * Optional matching patterns and a search-and-replace transformation, given either as a
 * replacement string or as a regex MatchEvaluator.
 */
using System.Text.RegularExpressions;

namespace Mibevex.SunWin.Model
{
    public class TextPreparation
    {
        public string? PreviousMatching { get; set; }
        public string? NewMatching { get; set; }
        public string? SubsequentMatching { get; set; }
        public string? TransformationSearch { get; set; }
        public string? TransformationReplace { get; set; }
        public MatchEvaluator? TransformationReplaceEvaluator { get; set; }
    }
}
