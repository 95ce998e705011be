/*
 * Pairs a report's Guid id with a status string; WordReportDTO holds one of these.
 */
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class ReportStatusDTO
    {
        public Guid Id { get; set; }
        public string Status { get; set; }
    }
}
