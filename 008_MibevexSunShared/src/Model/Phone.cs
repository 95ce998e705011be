/*
 * A timed, scored orthography unit. Each property carries both Newtonsoft and System.Text.Json
 * names, so either serializer reads the same hyphenated keys.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Mibevex.Sun.Shared.Model
{
    public class Phone
    {
        [JsonProperty(PropertyName = "orthography")]
        [JsonPropertyName("orthography")]
        public string Orthography { get; set; }

        [JsonProperty(PropertyName = "start-time")]
        [JsonPropertyName("start-time")]
        public double StartTime { get; set; }

        [JsonProperty(PropertyName = "length")]
        [JsonPropertyName("length")]
        public double Length { get; set; }

        [JsonProperty(PropertyName = "confidence")]
        [JsonPropertyName("confidence")]
        public double Confidence { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when no orthography is set.
        /// </summary>
        public override string ToString() => Orthography ?? string.Empty;
    }
}
