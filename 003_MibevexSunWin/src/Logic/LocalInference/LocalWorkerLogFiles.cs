using System.IO;
using System.Text.RegularExpressions;

namespace Mibevex.SunWin.Logic.LocalInference
{
    /// <summary>
    /// Locates the log file written by one launch of a local worker.
    /// </summary>
    public static partial class LocalWorkerLogFiles
    {
        /// <summary>
        /// Allowance for file system timestamp and clock differences.
        /// </summary>
        private static readonly TimeSpan ClockMargin = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The newest log file created at or after <paramref name="startedAt"/> - the one the worker started at that
        /// moment logs to. Null when there is none yet, e.g. while the worker is still loading.
        /// </summary>
        public static string? TryFind(string? logFolder, DateTime startedAt)
        {
            if (!Directory.Exists(logFolder))
                return null;

            var folder = new DirectoryInfo(logFolder);
            // With a 5 s margin, a worker started at 10:00:00 accepts log files from 09:59:55 on.
            var notBefore = startedAt.ToUniversalTime() - ClockMargin;
            var created = folder.EnumerateFiles("log-*.txt")
                .Where(f => f.CreationTimeUtc >= notBefore)
                .OrderByDescending(f => f.CreationTimeUtc)
                .Select(f => f.FullName)
                .FirstOrDefault();
            if (created is not null)
                return created;

            // Otherwise the newest daily log{date}.txt written to since the launch
            return folder.EnumerateFiles("log*.txt")
                .Where(f => DailyFileName().IsMatch(f.Name) && f.LastWriteTimeUtc >= notBefore)
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }

        // log20180916.txt, or log20180916_1.txt
        [GeneratedRegex(@"^log\d{8}(_\d+)?\.txt$", RegexOptions.IgnoreCase)]
        private static partial Regex DailyFileName();
    }
}
