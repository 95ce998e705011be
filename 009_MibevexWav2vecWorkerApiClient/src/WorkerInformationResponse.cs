namespace Mibevex.Wav2vecWorker.ApiClient
{
    /// <summary>Worker information</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WorkerInformationResponse 
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("version", Required = Newtonsoft.Json.Required.AllowNull)]
        public string? Version { get; set; }

        /// <summary>Recognition speech engine, i.e. 'wav2vec'</summary>
        [Newtonsoft.Json.JsonProperty("recognition_engine", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Recognition_engine { get; set; }

        [Newtonsoft.Json.JsonProperty("hardware_acceleration", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Hardware_acceleration { get; set; }

        [Newtonsoft.Json.JsonProperty("machine_name", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Machine_name { get; set; }

        [Newtonsoft.Json.JsonProperty("model_path", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Model_path { get; set; }

        [Newtonsoft.Json.JsonProperty("number_of_workers", Required = Newtonsoft.Json.Required.Always)]
        public int Number_of_workers { get; set; }

        [Newtonsoft.Json.JsonProperty("number_of_available_workers", Required = Newtonsoft.Json.Required.Always)]
        public int Number_of_available_workers { get; set; }

        [Newtonsoft.Json.JsonProperty("number_of_workers_in_use", Required = Newtonsoft.Json.Required.Always)]
        public int Number_of_workers_in_use { get; set; }

        [Newtonsoft.Json.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object?> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object?>()); }
            set { _additionalProperties = value; }
        }

        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public WorkerModelInformation Model { get; set; } = new WorkerModelInformation();
    }
}
