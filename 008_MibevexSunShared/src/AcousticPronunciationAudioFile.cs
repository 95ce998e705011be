/*
 * Carries an id, raw audio bytes and text; Newtonsoft writes AudioFile as a base64 string.
 */
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared
{
    public class AcousticPronunciationAudioFile
    {
        [JsonProperty("id")] public string Id { get; set; }

        [JsonProperty("audio_file")] public byte[] AudioFile { get; set; }

        [JsonProperty("text")] public string Text { get; set; }
    }
}
