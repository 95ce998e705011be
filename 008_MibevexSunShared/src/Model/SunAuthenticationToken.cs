/*
 * Token response with access, refresh and type strings, mapped from snake_case JSON keys.
 */
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    public class SunAuthenticationToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }
    }
}
