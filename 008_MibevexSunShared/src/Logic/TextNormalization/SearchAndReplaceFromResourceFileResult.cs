/*
 * Holds an input text, its tokens, the indices of replaced tokens and two thresholds. Output is
 * rebuilt on each read by joining Tokens with no separator, so each token must carry its own
 * spacing.
 */
using System.Collections.Generic;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public class SearchAndReplaceFromResourceFileResult
    {
        public string Input { get; set; }

        public string Output => string.Join("", Tokens);

        public string[] Tokens { get; set; }

        public HashSet<int> ReplacedIndices { get; } = new HashSet<int>();

        public float ScoreThreshold { get; set; }

        public int CountThreshold { get; set; }
    }
}
