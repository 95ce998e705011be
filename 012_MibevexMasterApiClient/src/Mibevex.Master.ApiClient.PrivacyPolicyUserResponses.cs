namespace Mibevex.Master.ApiClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class PrivacyPolicyUserResponses
    {
        [Newtonsoft.Json.JsonProperty("hasRespondedToLatestPrivacyPolicies", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool HasRespondedToLatestPrivacyPolicies { get; set; }

        [Newtonsoft.Json.JsonProperty("useOfSpeechRecognitionGroupResponse", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PrivacyPolicyGroupResponse? UseOfSpeechRecognitionGroupResponse { get; set; }

        [Newtonsoft.Json.JsonProperty("dataForPersonalUsageGroupResponse", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PrivacyPolicyGroupResponse? DataForPersonalUsageGroupResponse { get; set; }

        [Newtonsoft.Json.JsonProperty("dataToImproveTheSystemGroupResponse", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PrivacyPolicyGroupResponse? DataToImproveTheSystemGroupResponse { get; set; }

        [Newtonsoft.Json.JsonProperty("dataForPersonalUsageUserResponse", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PrivacyPolicyUserResponse? DataForPersonalUsageUserResponse { get; set; }

        [Newtonsoft.Json.JsonProperty("dataToImproveTheSystemUserResponse", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PrivacyPolicyUserResponse? DataToImproveTheSystemUserResponse { get; set; }
    }
}
