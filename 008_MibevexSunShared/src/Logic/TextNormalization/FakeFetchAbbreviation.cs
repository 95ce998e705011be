/*
 * Serves a fixed in-memory abbreviation list through IFecthAbbreviation, without I/O. The
 * synchronous and async methods return the same list instance, the async one as an already
 * completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class FakeFetchAbbreviation : IFecthAbbreviation
    {
        private readonly IList<string> data = new List<string> { "B.T.", "bl.a.", "cand.jur.", "cand.mag.", "cand.merc.", "cand.merc.jur.", "cand.polit.", "dr.jur.", "dr.phil.", "hr.", "mag.art.", "maks.", "o.k.", "p.t.", "ph.d.", "Post Invest S.A.", "stud.jur." };

        public IList<string> GetAbbreviations()
        {
            return data;
        }

        public Task<IList<string>> GetAbbreviationsAsync()
        {
            return Task.FromResult(data);
        }
    }
}
