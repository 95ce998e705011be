using System;

namespace Mibevex.Sun.Shared.Model {
    /// <summary>
    /// Class WindowsClientUpdate.
    /// </summary>
    public class WindowsClientUpdate {
        /// <summary>
        /// Gets or sets Version.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsMandatory.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// Gets or sets DownloadUrl.
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Gets or sets ChangeLog.
        /// </summary>
        public string ChangeLog { get; set; }

        /// <summary>
        /// Gets or sets the release date.
        /// </summary>
        public DateTime ReleaseDate { get; set; }
    }
}
