/*
 * Replaces runs of word-boundary tokens with entries from a resource dictionary, trying longer
 * runs first. Process splits the text into word and non-word tokens. For each window length, from
 * the whole token count down to one, it joins every window of that length and looks the result up.
 * A hit whose score and summed search counts both reach the thresholds overwrites the window.
 * Replaced indices, including any the caller passes in, are never matched again, so a longer match
 * takes precedence over the shorter ones inside it.
 */
using Mibevex.Sun.Shared.Model;
using Mibevex.Sun.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class SearchAndReplaceFromResourceFile
    {
        public static SearchAndReplaceFromResourceFileResult Process(string text, SearchAndReplaceResourceFile resourceFile, float scoreThreshold, int countThreshold, HashSet<int> replacedIndices = null)
        {
            // Splitting on \b keeps separators as their own tokens, so "a b" yields "", "a", " ",
            // "b", "". A joined window then reproduces the original spacing, and the empty edge
            // pieces are dropped next.
            var tokens = Regex.Split(text, @"\b", RegexOptions.CultureInvariant);
            tokens = tokens.Where(
                token => !string.IsNullOrEmpty(token)).ToArray();

            var result = new SearchAndReplaceFromResourceFileResult
            {
                Input = text,
                Tokens = tokens,
                ScoreThreshold = scoreThreshold,
                CountThreshold = countThreshold
            };

            if (replacedIndices != null)
            {
                foreach (var index in replacedIndices)
                {
                    result.ReplacedIndices.Add(index);
                }
            }

            for (var n = result.Tokens.Length; n > 0; n--)
            {
                for (var i = 0; i < result.Tokens.Length - (n - 1); i++)
                {
                    var skip = false;
                    for (var j = i; j < i + n; j++)
                    {
                        if (result.ReplacedIndices.Contains(j))
                        {
                            skip = true;
                            break;
                        }
                    }

                    if (skip)
                    {
                        continue;
                    }

                    var ngram = string.Join("", result.Tokens, i, n);
                    if (resourceFile.SearchAndReplaceRegexDictionary.ContainsKey(ngram))
                    {
                        var entry = resourceFile.SearchAndReplaceRegexDictionary[ngram];
                        if (entry.Score >= scoreThreshold)
                        {
                            var count = entry.SearchCounts.Sum(x => x.Value);

                            if (count >= countThreshold)
                            {
                                // The replacement goes into the window's first slot and the other
                                // slots become empty strings. The token array keeps its length,
                                // and joining it yields the replaced text.
                                result.Tokens[i] = entry.Replace;
                                for (var j = 1; j < n; j++)
                                {
                                    result.Tokens[i + j] = "";
                                }

                                for (var j = i; j < i + n; j++)
                                {
                                    result.ReplacedIndices.Add(j);
                                }
                            }
                        }
                    }
                    }
                }

            return result;
            }
        }
}
