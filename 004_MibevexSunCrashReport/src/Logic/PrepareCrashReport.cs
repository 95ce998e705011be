/*
 * Prepares a crash report for sending by editing its OptionalInformation dictionary in place.
 * Entries whose key starts with the file prefix have a file name as their value; each such file is
 * read and stored under the key without the prefix. The file is read only when it lies inside the
 * crash report directory and exists. The log and system information entries are then dropped
 * unless the caller asked to send them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.CrashReport.Logic
{
    public static class PrepareCrashReport
    {
        public static async Task ForSending(Shared.Model.CrashReport crashReport, string crashReportDirectory, bool sendLogFile, bool sendSystemInformations)
        {
            //Replace file names with file content.
            if (crashReport.OptionalInformation != null)
            {
                // Indexing with ElementAt each pass allows changing the dictionary inside the
                // loop, which a foreach over Keys would not allow.
                for (var i = 0; i < crashReport.OptionalInformation.Count; i++)
                {
                    var key = crashReport.OptionalInformation.Keys.ElementAt(i);
                    // Example: "FILE:Log" with value "log.txt" becomes "Log" with the content of
                    // log.txt.
                    if (key.StartsWith(Model.CrashReportConstants.FilePrefix))
                    {
                        var newKey = key.Substring(Model.CrashReportConstants.FilePrefix.Length);
                        // If the unprefixed key already exists, the prefixed entry is left
                        // unchanged.
                        if (!crashReport.OptionalInformation.ContainsKey(newKey))
                        {
                            var filePath = Path.Combine(crashReportDirectory, crashReport.OptionalInformation[key]);
                            if (IsInsideDirectory(crashReportDirectory, filePath) && File.Exists(filePath))
                            {
                                var content = await CrashReportFileReader.ReadFile(filePath);
                                crashReport.OptionalInformation.Add(newKey, content);
                                crashReport.OptionalInformation.Remove(key);
                                // Removing the current key moves the following keys down one
                                // place, so the same index is checked again.
                                i--;
                            }
                        }
                    }
                }

                //Remove optional information.
                if (!sendLogFile && crashReport.OptionalInformation.ContainsKey(Model.CrashReportConstants.Log))
                    crashReport.OptionalInformation.Remove(Model.CrashReportConstants.Log);

                // This runs after the file step, so a log read from a "FILE:Log" entry is removed
                // here too.
                if (!sendSystemInformations && crashReport.OptionalInformation.ContainsKey(Model.CrashReportConstants.SystemInformation))
                    crashReport.OptionalInformation.Remove(Model.CrashReportConstants.SystemInformation);
            }
        }

        /// <summary>
        /// Resolves both paths to full paths and checks the file path starts with the directory
        /// path, case-insensitively; "../x" escaping the directory fails.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string filePath)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // Without the trailing separator, "C:\reports2\x" would match the base "C:\reports".
            if (!Path.EndsInDirectorySeparator(basePath))
                basePath += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
