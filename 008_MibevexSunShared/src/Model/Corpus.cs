/*
 * Groups sessions with free-form string metadata; metadata uses the JSON key "md", and both
 * collections start empty rather than null.
 */
using CsvHelper;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    public class Corpus
    {
        [JsonProperty("md")]
        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();

        [JsonProperty("sessions")]
        [CsvColumn("sessions")]
        public IList<SessionDto> Sessions { get; set; } = new List<SessionDto>();
    }
}
