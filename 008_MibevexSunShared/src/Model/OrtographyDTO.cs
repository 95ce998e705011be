/*
 * Pairs a Guid id with an orthography string.
 */
using System;

namespace Mibevex.Sun.Shared.Model
{
    public class OrtographyDTO
    {
        public Guid Id { get; set; }
        public string Orthography { get; set; }
    }
}
