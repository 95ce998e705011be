/*
 * Applies a list of regex search-and-replace rules to a text one after another, each rule working
 * on the output of the previous one. It logs every match whose text differs from its replacement.
 * Rules come either from a pattern-to-replacement dictionary, without a Source, or as ready-made
 * entries.
 */
using Mibevex.Sun.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Search is run with RegexOptions.CultureInvariant when WordFinder applies it.
    /// </summary>
    public class SearchAndReplaceEntry
    {
        /// <summary>
        /// The search term, in a regular expression pattern format
        /// </summary>
        public string Search { get; set; }
        /// <summary>
        /// The replacement term
        /// </summary>
        public string Replace { get; set; }
        /// <summary>
        /// Just tells where this information was derived from (e.g. file path)
        /// </summary>
        public string Source { get; set; }
    }

    public class WordFinder
    {
        private readonly List<SearchAndReplaceEntry> searchAndReplaceEntries;

        public WordFinder(IDictionary<string, string> values)
        {
            this.searchAndReplaceEntries = values.Select(x => new SearchAndReplaceEntry()
            {
                Search = x.Key,
                Replace = x.Value,
            }).ToList();
        }

        public WordFinder(List<SearchAndReplaceEntry> searchAndReplaceEntries)
        {
            // The list is kept as given, not copied.
            this.searchAndReplaceEntries = searchAndReplaceEntries;
        }

        public string Process(string text, StringBuilder log = null)
        {
            foreach (var searchAndReplaceEntry in searchAndReplaceEntries)
            {
                // The replacement is returned from a match evaluator, so it is inserted literally
                // and $1-style references are not expanded.
                text = Regex.Replace(text, searchAndReplaceEntry.Search, match =>
                {
                    var value = match.Value;
                    var newValue = searchAndReplaceEntry.Replace;

                    if (value != newValue)
                    {
                        log?.AppendLine($"Regex search and replace replaced '{value}' (index: {match.Index}) with '{newValue}' it matched '{searchAndReplaceEntry.Search}' - {searchAndReplaceEntry.Source}");
                    }

                    return newValue;
                }, RegexOptions.CultureInvariant);
            }

            return text;
        }
    }
}
