using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Model
{
    /// <summary>
    /// Node in a group tree; subGroups starts empty, so a leaf needs no null check.
    /// </summary>
    public class OrgGroup
    {
        [JsonProperty("id")]
        public Guid id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("path")]
        public string path { get; set; }

        [JsonProperty("subGroups")]
        public IList<OrgGroup> subGroups { get; set; } = new List<OrgGroup>();

        public override string ToString()
        {
            return path;
        }


        // Method for finding if a group with a specific id exists within a tree and lastly in itself.
        public bool ContainsGroup(Guid groupId)
        {
            // Checks this node before the children, so a root id matches at once.
            if (groupId == this.id)
            {
                //Found It
                return true;
            }

            // A null subGroups list set by deserialization throws here.
            foreach (var g in subGroups)
            {
                if (g != null && g.ContainsGroup(groupId))
                {
                    // Found It lower down in the tree
                    return true;
                }
            }
            // groupId not found, could be incorrect to Guid / Not found.
            return false;
        }

        // Collect the path to a group with a particular id.
        public List<OrgGroup> GetPathToGroup(Guid groupId)
        {
            // Path is built leaf first: for root R > A > B, asking for B gives [B, A, R]. It is
            // empty when the id is absent.
            var group = new List<OrgGroup>();

            if (groupId == this.id)
            {
                //Found It
                group.Add(this);
                return group;
            }

            foreach (var g in subGroups)
            {
                // Unlike ContainsGroup, a null child throws here.
                if (g.ContainsGroup(groupId))
                {
                    group.AddRange(g.GetPathToGroup(groupId));
                    group.Add(this);
                }
            }

            return group;
        }
    }
}
