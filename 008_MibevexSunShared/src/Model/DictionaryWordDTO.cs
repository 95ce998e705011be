using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    public class DictionaryWordDTO
    {
        /// <summary>
        /// Current page
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Total pages
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// Count of results for current page
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Total number of rows/entries in the raw data (high if there is many pages)
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// The first row of results on the current page
        /// </summary>
        public int FirstRowOnPage { get; set; }

        /// <summary>
        /// The last row of results on the current page
        /// </summary>
        public int LastRowOnPage { get; set; }

        /// <summary>
        /// The results of the search
        /// </summary>
        public IList<OrtographyDTO> Results { get; set; }

   
    }
}
