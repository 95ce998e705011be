/*
 * Location settings for crash report storage; the queue controller uses SendQueueFolder as its
 * queue root.
 */
namespace Mibevex.Sun.CrashReport.Model;

public class CrashReportPaths
{
    public string? HistoryFolder { get; set; }
    public string? SendQueueFolder { get; set; }
    public string? LogFolder { get; set; }
    public string? LogFile { get; set; }
}
