/*
 * Adds a duration string, serialized as "duration", to the shared utterance fields.
 */
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    public class GDPRUtterance : AbstractUtterance
    {
        [JsonProperty("duration")]
        public string Duration { get; set; }
    }
}
