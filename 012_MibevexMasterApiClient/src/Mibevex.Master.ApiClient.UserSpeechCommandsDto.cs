namespace Mibevex.Master.ApiClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class UserSpeechCommandsDto
    {
        [Newtonsoft.Json.JsonProperty("userGlobalSpeechCommands", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<UserGlobalSpeechCommands>? UserGlobalSpeechCommands { get; set; }

        [Newtonsoft.Json.JsonProperty("userRecognizerTypeSpecificSpeechCommands", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<UserRecognizerTypeSpecificSpeechCommands>? UserRecognizerTypeSpecificSpeechCommands { get; set; }

        [Newtonsoft.Json.JsonProperty("groupSpeechCommands", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<GroupSpeechCommands>? GroupSpeechCommands { get; set; }

        [Newtonsoft.Json.JsonProperty("recognizerTypeSpeechCommands", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<RecognizerTypeSpeechCommands>? RecognizerTypeSpeechCommands { get; set; }
    }
}
