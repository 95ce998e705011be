/*
 * Applies a dictionary of regex rewrites to text, using each key as a pattern and its value as the
 * replacement. The rewrites run in the dictionary's enumeration order, each on the previous one's
 * output, so earlier rules can feed or block later ones.
 */
using static Mibevex.Sun.Shared.Constants;
using Mibevex.Sun.Shared.Utilities;
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class WordFinder
    {
        private readonly IDictionary<string, string> values;

        public WordFinder(IDictionary<string, string> values)
        {
            this.values = values;
        }
        public string Process(string text)
        {
            foreach (var item in values)
            {
                text = Regex.Replace(
                    text,
                    item.Key,
                    item.Value,
                    RegexOptions.CultureInvariant);
            }

            return text;
        }
    }
}
