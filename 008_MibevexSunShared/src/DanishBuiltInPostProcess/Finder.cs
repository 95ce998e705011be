/*
 * Base for finders that build a regex alternation and process text. The static helper turns each
 * dictionary key, as written, into '\b' + key + endOption. For example, keys 'km' and 'kg' give
 * '\bkm\b|\bkg\b'.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public abstract class Finder
    {
        public static string PatternBuilder<S, T>(IDictionary<S, T> dictionary, string endOption = @"\b")
        {
            IList<string> pattern = new List<string>();
            foreach (var item in dictionary)
            {
                pattern.Add(@"\b" + item.Key + endOption);
            }
            
            return string.Join("|", pattern.ToArray());
        }

        public abstract void PatternBuilder();

        public abstract string Process(string text, StringBuilder log = null);
    }
}
