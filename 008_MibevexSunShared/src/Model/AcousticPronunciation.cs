/*
 * Pairs an acoustic-pronunciation id with its original orthography; each property carries the same
 * hyphenated name for Newtonsoft.Json and System.Text.Json, so either serializer reads and writes
 * identical keys.
 */
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{

    public class AcousticPronunciation
    {
        #region Properties

        /// <summary>
        /// Shared key, same as last response message
        /// </summary>
        [JsonProperty(PropertyName = "acoustic-pronunciation-id")]
        [System.Text.Json.Serialization.JsonPropertyName("acoustic-pronunciation-id")]
        public string AcousticPronunciationId { get; set; }

        [JsonProperty(PropertyName = "original-orthography")]
        [System.Text.Json.Serialization.JsonPropertyName("original-orthography")]
        public string OriginalOrthography { get; set; }

        #endregion
    }
}
