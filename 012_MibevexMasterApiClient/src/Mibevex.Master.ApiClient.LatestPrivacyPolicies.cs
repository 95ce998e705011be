namespace Mibevex.Master.ApiClient
{
    using System = global::System;

    /// <summary>The latest version of each privacy policy, one per <see cref="PrivacyPolicyType"/> (_1 to _6 in this order).</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class LatestPrivacyPolicies
    {
        [Newtonsoft.Json.JsonProperty("useOfSpeechRecognition", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? UseOfSpeechRecognition { get; set; }

        [Newtonsoft.Json.JsonProperty("dataForPersonalUsage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? DataForPersonalUsage { get; set; }

        [Newtonsoft.Json.JsonProperty("dataToImproveTheSystem", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? DataToImproveTheSystem { get; set; }

        [Newtonsoft.Json.JsonProperty("companyInformation", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? CompanyInformation { get; set; }

        [Newtonsoft.Json.JsonProperty("crashReport", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? CrashReport { get; set; }

        [Newtonsoft.Json.JsonProperty("reportWord", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public LatestPrivacyPolicy? ReportWord { get; set; }
    }
}
