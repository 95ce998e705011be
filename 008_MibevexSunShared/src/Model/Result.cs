/*
 * Recognition output: a list of hypotheses and a flag that marks the result as final. The keys are
 * the same for Newtonsoft and System.Text.Json.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Mibevex.Sun.Shared.Model
{
    public class Result
    {
        [JsonProperty(PropertyName = "hypotheses")]
        [JsonPropertyName("hypotheses")]
        public IList<Hypothesis> Hypotheses { get; set; }

        [JsonProperty(PropertyName = "final")]
        [JsonPropertyName("final")]
        public bool Final { get; set; }
    }
}
