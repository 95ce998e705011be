/*
 * Plain role record with a Guid id and container id, a name, a description, and composite and
 * client-role flags.
 */
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class KeycloakRole
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool composite { get; set; }
        public bool clientRole { get; set; }
        public Guid containerId { get; set; }
    }
}
