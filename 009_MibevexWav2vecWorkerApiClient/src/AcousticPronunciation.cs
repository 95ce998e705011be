namespace Mibevex.Wav2vecWorker.ApiClient
{
    using System = global::System;

    /// <summary>Acoustic pronunciation that a word was recognized from</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class AcousticPronunciation
    {
        [Newtonsoft.Json.JsonProperty("acoustic-pronunciation-id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? AcousticPronunciationId { get; set; }

        [Newtonsoft.Json.JsonProperty("original-orthography", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? OriginalOrthography { get; set; }
    }
}
