using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Represents the root of a parsed search and replacement resource file
    /// </summary>
    public class SearchAndReplaceResourceRoot
    {
        /// <summary>
        /// Gets or sets the search replace entries.
        /// </summary>
        /// <value>
        /// The search replace entries.
        /// </value>
        [JsonProperty("search_replace_data")]
        public List<SearchAndReplaceResourceEntry> SearchReplaceEntries { get; set; } = new List<SearchAndReplaceResourceEntry>();
    }
}
