/*
 * Builds a regex alternation from dictionary keys, e.g. keys a and b give \ba\b|\bb\b; keys are
 * inserted unescaped, so regex metacharacters in them stay active.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.Sun.Shared.Utilities
{
    public static class Pattern
    {
        public static string Build<S, T>(Dictionary<S, T> dictionary, string endOption = @"\b")
        {
            IList<string> list = new List<string>();
            foreach (var item in dictionary)
            {
                list.Add(@"\b" + item.Key + endOption);
            }

            return string.Join("|", list.ToArray());
        }
    }
}
