/*
 * Supplies a list of abbreviations, either synchronously or asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public interface IFecthAbbreviation
    {
        IList<string> GetAbbreviations();
        Task<IList<string>> GetAbbreviationsAsync();
    }
}
