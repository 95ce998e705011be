/*
 * A recognized word with timing, confidence and an acoustic pronunciation. The keys are the same
 * for Newtonsoft and System.Text.Json.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace Mibevex.Sun.Shared.Model
{
    public class Word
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
        /// A nested object under the hyphenated key acoustic-pronunciation.
        /// </summary>
        [JsonProperty(PropertyName = "acoustic-pronunciation")]
        [JsonPropertyName("acoustic-pronunciation")]
        public AcousticPronunciation AcousticPronunciation { get; set; }

        /// <summary>
        /// Prints the orthography, or an empty string when none is set, the same way Phone does.
        /// </summary>
        public override string ToString() => Orthography ?? string.Empty;
    }
}
