/*
 * User record mapped from JSON through Newtonsoft attributes. KeycloakGroup.GetSubGroupMembers
 * removes duplicate users by Email, and keeps users with an empty Email as separate objects.
 */
using Newtonsoft.Json;

namespace Mibevex.Sun.Shared.Model
{
    public class KeycloakUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("createdTimestamp")]
        public long CreatedTimestamp { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("totp")]
        public bool Totp { get; set; }

        [JsonProperty("emailVerified")]
        public bool EmailVerified { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// This is the key for duplicate removal across subgroups, so users who share an Email
        /// count as one user.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Typed as object arrays, so the elements are not converted to any specific type.
        /// </summary>
        [JsonProperty("disableableCredentialTypes")]
        public object[] DisableableCredentialTypes { get; set; }

        [JsonProperty("requiredActions")]
        public object[] RequiredActions { get; set; }

        [JsonProperty("notBefore")]
        public int NotBefore { get; set; }
    }
}
