/*
 * Plain crash-report data with no serializer attributes, so property names serialize as written;
 * the application version is kept as four separate integers in CrashVersion.
 */
using System;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    public class CrashReport
    {
        public Guid Id { get; set; }
        public string ApplicationName { get; set; }
        public string Username { get; set; }
        public CrashVersion Version { get; set; }
        public DateTime CrashTimeUtc { get; set; }
        public string ErrorMessage { get; set; }
        public Dictionary<string, string> OptionalInformation { get; set; }
    }

    public class CrashVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
    }
}
