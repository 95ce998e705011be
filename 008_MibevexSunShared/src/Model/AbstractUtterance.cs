using CsvHelper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Shared fields for utterances serialized both as JSON and as CSV under the same column names.
    /// </summary>
    public abstract class AbstractUtterance
    {
        /// <summary>
        /// File name of the wav file without the extension
        /// </summary>
        [JsonProperty("audio")]
        [CsvColumn("audio")]
        public string AudioFile { get; set; }

        /// <summary>
        /// md5 hash of the wav audio file
        /// </summary>
        [JsonProperty("md5")]
        [CsvColumn("md5")]
        public string MD5 { get; set; }

        [JsonProperty("ortho")]
        [CsvColumn("ortho")]
        public string Orthography { get; set; }

        [JsonProperty("ortho_norm")]
        [CsvColumn("ortho_norm")]
        public string OrthographyNormalized { get; set; }

        [JsonProperty("ortho_corrected")]
        [CsvColumn("ortho_corrected")]
        public string OrthographyCorrected { get; set; }

        /// <summary>
        /// Extra metadata tags, i.e. {"INTERVIEW_TYPE": "RECORDING"}
        /// </summary>
        [JsonProperty("metadata")]
        [CsvColumn("metadata")]
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }
}
