using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Represents a search and replace resource file
    /// It contains information about the file, the parsed root object, and a dictionary
    /// where the key is the search string and the value is the search and replacement entry for that serach string
    /// (the same object that is contained in the root)
    /// </summary>
    public class SearchAndReplaceResourceFile
    {
        /// <summary>
        /// Gets the name of the search and replacement resource file
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the root of the parsed search and replacement resource file
        /// </summary>
        /// <value>
        /// The root.
        /// </value>
        public SearchAndReplaceResourceRoot Root { get; set; }

        /// <summary>
        /// Built once on first read and never refreshed, so later changes to Root do not show up.
        /// </summary>
        private Dictionary<string, SearchAndReplaceResourceEntry> _SearchAndReplaceRegexDictionary;

        /// <summary>
        /// Gets a read-only dictionary for search and replace entries in the resource file, where the key is the 'Search' string 
        /// </summary>
        /// <value>
        /// A read only dictionary of search and replacement for where the key is the 'Search' string
        /// </value>
        public IDictionary<string, SearchAndReplaceResourceEntry> SearchAndReplaceRegexDictionary
        {
            get
            {
                if (_SearchAndReplaceRegexDictionary == null)
                {
                    _SearchAndReplaceRegexDictionary = new Dictionary<string, SearchAndReplaceResourceEntry>();
                    // Throws when Root is null, and again on later reads, because the cache is
                    // only set before the loop.
                    foreach (SearchAndReplaceResourceEntry entry in Root.SearchReplaceEntries)
                    {
                        // When two entries share a Search string, the first in file order wins and
                        // the later ones are ignored. A null Search throws.
                        if (!_SearchAndReplaceRegexDictionary.ContainsKey(entry.Search))
                        {
                            _SearchAndReplaceRegexDictionary.Add(entry.Search, entry);
                        }
                    }
                }

                return _SearchAndReplaceRegexDictionary;
            }
        }
    }
}
