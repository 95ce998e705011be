using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Group record as read from the identity server, with Members and Url kept alongside the
    /// deserialized fields.
    /// </summary>
    public class KeycloakGroup
    {
        [JsonProperty("id")]
        public Guid id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("path")]
        public string path { get; set; }

        [JsonProperty("attributes")]
        public Dictionary<string, JToken> attributes { get; set; }

        [JsonProperty("realmRoles")]
        public string[] realmRoles { get; set; }

        [JsonProperty("clientRoles")]
        public Dictionary<string, JToken> clientRoles { get; set; }

        [JsonProperty("subGroups")]
        public KeycloakGroup[] subGroups { get; set; }

        [JsonProperty("access")]
        public Dictionary<string, JToken> @access { get; set; }

        /// <summary>
        /// Filled by the caller after deserialization and never by the JSON itself; it starts
        /// empty, so GetSubGroupMembers can add it without a null check.
        /// </summary>
        public List<KeycloakUser> Members { get; set; } = new List<KeycloakUser>();

        /// <summary>
        /// Collects members of every group below this one, at any depth, but not this group's own
        /// Members.
        /// </summary>
        public List<KeycloakUser> GetSubGroupMembers()
        {
            var users = new List<KeycloakUser>();

            if (subGroups != null)
            {
                foreach (var subGroup in subGroups)
                {
                    if (subGroup != null)
                    {
                        users.AddRange(subGroup.Members);
                        // The recursion brings in grandchildren; the result is deduplicated again
                        // at each level.
                        users.AddRange(subGroup.GetSubGroupMembers());
                    }
                }
            }

            // In case the subgroups contains the same user, this removes duplicates.
            users = users.GroupBy(x => string.IsNullOrEmpty(x.Email) ? (object)x : x.Email).Select(g => g.First()).ToList();

            return users;
        }

        public string Url { get; set; } = "";

        /// <summary>
        /// Gets all attibutes and their values and converts them into a dictionary with a list of strings that contains
        /// all the contained values.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<string>> GetAttributes()
        {
            // Throws when attributes is null. Each value must be a JSON array of strings, or
            // ToObject fails.
            var resultDictionary = new Dictionary<string, List<string>>();

            // Convert from list to proper list of strings.
            foreach (var item in attributes)
            {
                var values = item.Value.ToObject<List<string>>();
                if (!resultDictionary.ContainsKey(item.Key))
                {
                    // A key whose value is null still appears, with an empty list.
                    resultDictionary.Add(item.Key, new List<string>());
                }

                if (values != null)
                {
                    resultDictionary[item.Key].AddRange(values);
                }
            }

            return resultDictionary;
        }

        /// <summary>
        /// Gets all attibutes values as strings and collects them into a single List.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAttributesValues()
        {
            List<string> resultList = new List<string>();

            // Convert from list to proper list of strings.
            foreach (var item in attributes)
            {
                // Unlike GetAttributes, a null value here throws instead of being skipped.
                foreach (string value in item.Value.ToObject<List<string>>())
                {
                    resultList.Add(value);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Gets all attibutes values and converts them into a Guids.
        /// It will only include values that are parsable as Guids.
        /// </summary>
        /// <returns></returns>
        public List<Guid> GetGuidAttributesValues()
        {
            // Values that do not parse are dropped without notice, so the result may be shorter
            // than the attribute count.
            List<string> stringList = GetAttributesValues();

            var guidList = new List<Guid>();
            foreach (string value in stringList)
            {
                if (Guid.TryParse(value, out var guid))
                {
                    guidList.Add(guid);
                }
            }
            return guidList;
        }
    }
}
