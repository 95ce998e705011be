/*
 * Names shared by the crash reporter: file names and dictionary keys for optional information.
 */
namespace Mibevex.Sun.CrashReport.Model
{
    public static class CrashReportConstants
    {
        public const string LogFileName = "log.txt";
        public const string CrashReportFileName = "CrashReport.json";
        /// <summary>
        /// Marks an optional information key whose value is a file name to be read.
        /// </summary>
        public const string FilePrefix = "FILE:";
        public const string SystemInformation = "SystemInformation";
        public const string Log = "Log";
    }
}
