/*
 * A report about one word in a sentence and session, recording who filed it, which recognizer was
 * used, timestamps and a status.
 */
using Newtonsoft.Json;
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class WordReportDTO
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The JSON keys differ from the property names: UserName, UserId, RecognizerId,
        /// RecognizerName and UtcTime map to the Application-prefixed properties and to Created.
        /// </summary>
        [JsonProperty(PropertyName = "UserName")]
        public string ApplicationUserName { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public Guid ApplicationUserId { get; set; }

        [JsonProperty(PropertyName = "RecognizerId")]
        public Guid ApplicationRecognizerId { get; set; }

        [JsonProperty(PropertyName = "RecognizerName")]
        public string ApplicationRecognizerName { get; set; }

        [JsonProperty(PropertyName = "UtcTime")]
        public DateTime Created { get; set; }

        public DateTime LastUpdated { get; set; }
        public string Word { get; set; }
        public string Sentence { get; set; }
        public Guid Session { get; set; }
        public ReportStatusDTO Status { get; set; }
    }
}
