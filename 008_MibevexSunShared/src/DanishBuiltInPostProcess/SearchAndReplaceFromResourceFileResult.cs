/*
 * Replaces phrases in a text with entries from a search-and-replace resource file by matching
 * whole token spans rather than by running regexes. The text is split at word boundaries into word
 * and non-word tokens, and spans are tried from the longest down to single tokens, so a longer
 * phrase wins over the words inside it. A span is looked up as written, or with its first letter
 * lowered when it starts a sentence. It is replaced only if the entry meets both thresholds.
 * Replaced positions are recorded so no later, shorter span overlaps them, and Output is joined
 * from the kept tokens.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Mibevex.Sun.Shared.Utilities;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public class SearchAndReplaceFromResourceFileResult
    {
        public string Input { get; set; }
        /// <summary>
        /// A replaced span keeps its length in tokens: the first holds the replacement and the rest
        /// become empty strings, so joining gives the new text while indices stay unchanged.
        /// </summary>
        public string Output { get { return string.Join("", this.Tokens); } }
        public string[] Tokens { get; set; }
        /// <summary>
        /// Token positions already replaced; any span touching one of them is skipped.
        /// </summary>
        public HashSet<int> ReplacedIndices { get; } = new HashSet<int>();
        public float ScoreThreshold { get; set; }
        public int CountThreshold { get; set; }
    }

    public static class SearchAndReplaceFromResourceFile
    {

        public static SearchAndReplaceFromResourceFileResult Process(string text, SearchAndReplaceResourceFile resourceFile, float scoreThreshold, int countThreshold, HashSet<int> replacedIndices = null, StringBuilder log = null, string appendToLog = null)
        {
            var rgPattern = @"\b";
            // Splitting "Hej med dig" at \b gives empty strings at both ends plus "Hej", " ",
            // "med", " ", "dig". The next line drops the empty ones.
            var tokens = Regex.Split(text, rgPattern, RegexOptions.CultureInvariant);
            tokens = tokens.Where(token => !string.IsNullOrEmpty(token)).ToArray();
            // Kept unchanged so the sentence-start check reads the original text before a span,
            // even after earlier spans in Tokens were rewritten.
            var originalTokens = (string[])tokens.Clone();

            var result = new SearchAndReplaceFromResourceFileResult()
            {
                Input = text,
                Tokens = tokens,
                ScoreThreshold = scoreThreshold,
                CountThreshold = countThreshold,
            };

            // Indices from an earlier pass are copied in so those positions stay protected.
            if (replacedIndices != null)
            {
                foreach (var replacedIndex in replacedIndices)
                {
                    result.ReplacedIndices.Add(replacedIndex);
                }
            }

            // Span length runs from all tokens down to one. With 5 tokens, length 2 is tried at
            // start indices 0 to 3.
            for (var tokensToCheck = result.Tokens.Length; tokensToCheck > 0; tokensToCheck--)
            {
                for (var tokenIndex = 0; tokenIndex < result.Tokens.Length - (tokensToCheck - 1); tokenIndex++)
                {
                    bool wasAlreadyReplaced = false;
                    for (var skipIndex = tokenIndex; skipIndex < tokenIndex + tokensToCheck; skipIndex++)
                    {
                        if (result.ReplacedIndices.Contains(skipIndex))
                        {
                            wasAlreadyReplaced = true;
                            break;
                        }
                    }
                    if (wasAlreadyReplaced)
                    {
                        continue;
                    }

                    // Tokens inside the span were never replaced, so this is the original text at
                    // those positions.
                    string searchFor = string.Join("", result.Tokens, tokenIndex, tokensToCheck);
                    string searchForPattern = searchFor;
                    bool searchForCapitalized = false;
                    // The lowercased key is tried only when the exact lookup fails and the span
                    // starts with an uppercase letter right after a sentence end.
                    if (!resourceFile.SearchAndReplaceRegexDictionary.TryGetValue(searchForPattern, out var searchAndReplaceEntry) &&
                        CouldHaveBeenCapitalized(originalTokens, tokenIndex, searchFor))
                    {
                        string searchForKey = LowercaseFirstWordCharacter(searchFor);
                        if (resourceFile.SearchAndReplaceRegexDictionary.TryGetValue(searchForKey, out searchAndReplaceEntry))
                        {
                            searchForPattern = searchForKey;
                            searchForCapitalized = true;
                        }
                        else
                        {
                            searchAndReplaceEntry = null;
                        }
                    }


                    // An entry needs a score of at least scoreThreshold and search counts summing
                    // to at least countThreshold.
                    if (searchAndReplaceEntry == null || searchAndReplaceEntry.Score < scoreThreshold || searchAndReplaceEntry.SearchCounts.Sum((x) => x.Value) < countThreshold)
                    {
                        continue;
                    }

                    string replaceWith = searchAndReplaceEntry.Replace;
                    if (searchForCapitalized)
                    {
                        // A match found through the lowercased key gets its replacement
                        // capitalised to fit the sentence start.
                        replaceWith = CapitalizeFirstWordCharacter(replaceWith);
                    }

                    log?.AppendLine($"Replaces: '{searchFor}' with '{replaceWith}' from resource file: '{resourceFile.Name}' {appendToLog}");

                    // Replace text
                    result.Tokens[tokenIndex] = replaceWith;
                    for (var emptyIndex = 1; emptyIndex < tokensToCheck; emptyIndex++)
                    {
                        result.Tokens[tokenIndex + emptyIndex] = "";
                    }

                    // Mark as replaced
                    for (var replacedIndex = tokenIndex; replacedIndex < tokenIndex + tokensToCheck; replacedIndex++)
                    {
                        result.ReplacedIndices.Add(replacedIndex);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Leading non-word characters are kept, so "(ok" becomes "(Ok".
        /// </summary>
        private static string CapitalizeFirstWordCharacter(string value)
        {
            return Regex.Replace(value, @"^(\W+)?(\w)", m => m.Groups[1].Value + m.Groups[2].Value.ToUpper(), RegexOptions.CultureInvariant);
        }

        private static string LowercaseFirstWordCharacter(string value)
        {
            return Regex.Replace(value, @"^(\W+)?(\w)", m => m.Groups[1].Value + m.Groups[2].Value.ToLower(), RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// This checks if the word starts with an uppercase character while the search for
        /// can be in the start of a sentence.
        ///
        /// This does not just work with letters, this will also check it the first
        /// character is an uppercase character ignoring symbols or non-word characters.
        ///
        /// This means that any of these could be true:
        /// * This would return true for "(This" because it has a sentence start and uppercase character
        /// * This could be true for "¡This" for the same reason
        ///
        /// The purpose of this is to make it easier to recognize search for in sentences
        /// so that the replacement can be replaced with a capitalized format.
        /// </summary>
        private static bool CouldHaveBeenCapitalized(string[] originalTokens, int tokenIndex, string searchFor)
        {
            if (string.IsNullOrEmpty(searchFor))
            {
                return false;
            }

            var searchForMatch = Regex.Match(searchFor, @"^(\W+)?(\w)");
            if (!searchForMatch.Success)
            {
                return false;
            }

            var searchForCharacter = searchForMatch.Groups[2].Value;

            // A character counts as uppercase only if it equals its upper form and differs from
            // its lower form, which rules out digits and underscores.
            if (searchForCharacter != searchForCharacter.ToUpper())
            {
                return false;
            }

            if (searchForCharacter == searchForCharacter.ToLower())
            {
                return false;
            }

            var sentenceStartPattern = @"(?:[?!.:…] |\n\s?)$";

            // A span at index 0 has nothing before it and so returns false. Otherwise the
            // preceding text must end in ?, !, ., : or … followed by a space, or in a newline with
            // at most one whitespace after it.
            return Regex.IsMatch(string.Concat(originalTokens.Take(tokenIndex)), sentenceStartPattern, RegexOptions.CultureInvariant);
        }
    }
}
