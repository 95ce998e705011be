using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Adds start and end, both kept as strings, to AbstractUtterance.
    /// </summary>
    public class Utterance : AbstractUtterance
    {
        [JsonProperty("start")]
        public string Start { get; set; }

        [JsonProperty("end")]
        public string End { get; set; }
    }
}
