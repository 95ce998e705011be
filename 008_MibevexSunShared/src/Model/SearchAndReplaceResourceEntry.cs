using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Represents a single entry in the SearchAndReplaceResourceFile
    /// </summary>
    public class SearchAndReplaceResourceEntry
    {
        /// <summary>
        /// Gets the Regular Expression search string
        /// </summary>
        /// <value>
        /// The search string.
        /// </value>
        [JsonProperty("search")]
        public string Search { get; set; }

        /// <summary>
        /// Gets the replacement string
        /// </summary>
        /// <value>
        /// The replacement.
        /// </value>
        [JsonProperty("replace")]
        public string Replace { get; set; }

        /// <summary>
        /// Gets the score assigned to any matches of the search string
        /// </summary>
        /// <value>
        /// The score.
        /// </value>
        [JsonProperty("score")]
        public float Score { get; set; }

        /// <summary>
        /// Gets the search count - this is the count of all matched entries for each lexicon in the recognizer search and replace search
        /// </summary>
        /// <value>
        /// The search counts.
        /// </value>
        [JsonProperty("search_counts")]
        public Dictionary<string, long> SearchCounts { get; set; } = new Dictionary<string, long>();
    }
}
