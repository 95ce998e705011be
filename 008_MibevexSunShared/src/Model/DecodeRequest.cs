using Newtonsoft.Json;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Common class for message sent to both halfduplex and for the broadcast interview.
    /// </summary>
    public class DecodeRequest
    {
        /// <summary>
        /// Shared key per file such that the transcription service (maure to hugin) can store the results at the last socket (muninn by default) and have the results reach the websocket client. The client needs to ensure that the content_ids overlap with the ogg stream file.
        /// </summary>
        [JsonProperty("content_id")]
        public string content_id { get; set; }

        /// <summary>
        /// Shared key, attached to the final response message, typically the websocket key.
        /// </summary>
        [JsonProperty("user_id")]
        public string user_id { get; set; }

        /// <summary>
        /// If this is set and content_id and user_id is not, then it is set to the same as this id
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }

        /// <summary>
        /// The serializer ignores this plain comment; the default content type depends on the
        /// receiving side.
        /// </summary>
        [JsonProperty("content_type")]
        // per default file is of type audio/ogg. In half-duplex the master requestes decodes from hugin, this is then of type audio/x-raw
        public string content_type { get; set; }

        /// <summary>
        /// If true, a zip file containing the entire decode process of the audio will be created.   
        /// This parameter is optional, and has a default value of False.
        /// </summary>
        [JsonProperty("create_debug_zip")]
        public bool create_debug_zipRequestDebugZipResults { get; set; }

        /// <summary>
        /// Specifies in seconds how long Kirk should wait after the last detection of human speech before shutting down recording. This is used for the half-duplex bridge ("knappemix") and must be a positive integer larger than 5. This parameter is optional.
        /// The room microphones will do some rudimentary voice detection so as to cause this feature to be functional in all broadcasts. Because of noise from the room mics it is recommended to set this value to something like between 20 and 40 seconds.
        /// </summary>
        [JsonProperty("master_no_recognition_timeout_s")]
        public double? MasterNoRecognitionTimeoutS { get; set; }

        /// <summary>
        /// Set of special hotwords for the current interview / file.
        /// </summary>
        [JsonProperty("hotwords")]
        public string[] hotwords { get; set; }

        /// <summary>
        /// List of pronunciations to be put in the transcriber's dictionary to handle words it doesn't know.
        /// </summary>
        [JsonProperty("acoustic_pronunciation")]
        public List<AcousticPronunciationAudioFile> acoustic_pronunciations { get; set; }
    }
}
