/*
 * Session record for JSON and CSV: speaker, date, test name, utterances and recognizer, plus
 * JSON-only metadata. The collections and the recognizer start out non-null.
 */
using CsvHelper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    public class SessionDto
    {
        [JsonProperty("speaker_code")]
        [CsvColumn("speaker_code")]
        public string SpeakerCode { get; set; }

        [JsonProperty("date")]
        [CsvColumn("date")]
        public string Date { get; set; }

        [JsonProperty("test_name")]
        [CsvColumn("test_name")]
        public string TestName { get; set; }

        /// <summary>
        /// Unlike the other properties, Metadata has no CsvColumn attribute, so only the JSON
        /// mapping names it.
        /// </summary>
        [JsonProperty("md")]
        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();

        [JsonProperty("utterances")]
        [CsvColumn("utterances")]
        public IList<AbstractUtterance> Utterances { get; set; } = new List<AbstractUtterance>();

        [JsonProperty("recognizer")]
        [CsvColumn("recognizer")]
        public RecognizerDto Recognizer { get; set; } = new RecognizerDto();
    }
}
