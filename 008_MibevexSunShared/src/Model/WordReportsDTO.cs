/*
 * One page of word reports, with a count, the page size and the current page number.
 */
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    public class WordReportsDTO
    {
        public IList<WordReportDTO> Reports { get; set; }
        public int Count { get; set; }
        public int ReportsPerPage { get; set; }
        public int CurrentPage { get; set; }
    }
}
