/*
 * One recognition result for a segment of a session. Both Newtonsoft and System.Text.Json use the
 * same snake-case and hyphenated keys, and the recognized content sits in Result.
 */
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace Mibevex.Sun.Shared.Model
{
    public class RecognitionResult
    {
        [JsonProperty(PropertyName = "id")]
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "session_id")]
        [JsonPropertyName("session_id")]
        public Guid SessionId { get; set; }

        /// <summary>
        /// Status is an integer code; its values are not defined here.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [JsonPropertyName("status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "segment-start")]
        [JsonPropertyName("segment-start")]
        public double SegmentStart { get; set; }

        [JsonProperty(PropertyName = "segment-length")]
        [JsonPropertyName("segment-length")]
        public double SegmentLength { get; set; }

        [JsonProperty(PropertyName = "result")]
        [JsonPropertyName("result")]
        public Result Result { get; set; }
    }
}
