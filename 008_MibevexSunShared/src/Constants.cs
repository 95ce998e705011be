/*
 * Holds shared lookup data for matching and rewriting words: regex alternations for month, decade,
 * class and zero words, phrase-to-abbreviation pairs, relative resource paths, and two nested
 * lookups. The nested lookups map matched number words through CSV tables loaded at type
 * initialization. Those tables come from FileReader.LoadCsv, which resolves each path against the
 * executing assembly's folder, so a missing or malformed file leaves a table empty and every
 * lookup falls back to the input word.
 */
using Mibevex.Sun.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared
{
    public static class Constants
    {

        #region Regex

        /// <summary>
        /// Each alternative is wrapped in \b, so only whole words match and not prefixes of longer
        /// words.
        /// </summary>
        public static readonly string MONTH_PATTERN = @"\bjanuar\b|\bfebruar\b|\bmarts\b|\bapril\b|\bmaj\b|\bjuni\b|\bjuli\b|\baugust\b|\bseptember\b|\boktober\b|\bnovember\b|\bdecember\b";

        /// <summary>
        /// The first alternative allows an optional space through ` ?`, so both spellings of that
        /// word match.
        /// </summary>
        public static readonly string DECATE_PATTERN = @"\bti ?erne\b|\btyveerne\b|\btrediveerne\b|\bfyrrerne\b|\bhalvtredserne\b|\btresserne\b|\bhalvfjerdserne\b|\bfirserne\b|\bhalvfemserne\b|\bnullerne\b";

        /// <summary>
        /// Unlike the patterns around it, these alternatives carry no \b anchors, so the caller
        /// decides the boundaries.
        /// </summary>
        public static readonly string CLASSES = "klasses|klasser|klasse|klassetrin|klasserne";

        public static readonly string ZERO = @"\bnul\b|\b0\b";
        #endregion

        #region Lists

        /// <summary>
        /// Keys are the full phrases and values are the short forms they map to.
        /// </summary>
        public static readonly Dictionary<string, string> ABBREVIATION_LIST = new Dictionary<string, string>()
        {
            { "med flere", "m.fl." },
            { "med mere", "m.m." },
            { "med videre", "m.v." }
        };

        public static class ResourcePath
        {
            public static readonly string CARDINAL_ONE = "Resources/Cardinal_One.csv";
            public static readonly string CARDINAL_TEN = "Resources/Cardinal_Ten.csv";
            public static readonly string CARDINAL_HUNDRED = "Resources/Cardinal_Hundred.csv";
            public static readonly string CARDINAL_THOUSIND = "Resources/Cardinal_Thousind.csv";
            public static readonly string CARDINAL_MILLION = "Resources/Cardinal_Million.csv";
            public static readonly string ORDINAL_ONE = "Resources/Ordinal_One.csv";
            public static readonly string ORDINAL_TEN = "Resources/Ordinal_Ten.csv";
            public static readonly string NAMES_FAMILY = "Resources/Names_Family.txt";
            public static readonly string NAMES_MEN = "Resources/Names_Men.txt";
            public static readonly string NAMES_WOMEN = "Resources/Names_Women.txt";
            public static readonly string NAMES_ROAD = "Resources/Names_Road.txt";
            public static readonly string ABBREVIATION = "Resources/Abbreviations.txt";
            public static readonly string MEASUREMENT = "Resources/Measurements.json";
            public static readonly string TAGS = "Resources/FormattedWords.json";
            public static readonly string DECATES = "Resources/Decates.csv";
        }

        public static class Ones
        {
            public static string Pattern
            {
                get { return @"\bnul\b|\bet\b|\ben\b|\bto\b|\btre\b|\bfire\b|\bfem\b|\bseks\b|\bsyv\b|\botte\b|\bni\b|\bti\b"; }
            }

            /// <summary>
            /// Only the left side is anchored, so a number word also matches at the start of a
            /// longer word, e.g. \bfem inside femten.
            /// </summary>
            public static string PatternLeftBoundry
            {
                get { return @"\bnul|\bet|\ben|\bto|\btre|\bfire|\bfem|\bseks|\bsyv|\botte|\bni|\bti"; }
            }

            /// <summary>
            /// Loaded once when the class is initialized. Input is lower-cased before lookup, so
            /// only lower-case keys in the CSV's first column can ever match.
            /// </summary>
            private static readonly Dictionary<string, string> _ones = FileReader.LoadCsv(ResourcePath.CARDINAL_ONE);

            public static string TryGetValue(Group word)
            {
                string res;
                // On a miss the original text is returned with its casing, never null, so callers
                // can substitute the result unconditionally.
                if(!_ones.TryGetValue(word.Value.ToLower(), out res))
                {
                    return word.Value;
                }
                return res;
            }

            public static string TryGetValue(string word)
            {
                string res;
                if (!_ones.TryGetValue(word.ToLower(), out res))
                {
                    return word;
                }
                return res;
            }
        }

        public static class Ordinal
        {
            /// <summary>
            /// This is a separate table from Ones, so if the ORDINAL_ONE file is missing, every
            /// lookup here returns the word unchanged.
            /// </summary>
            private static readonly Dictionary<string, string> _ones = FileReader.LoadCsv(ResourcePath.ORDINAL_ONE);

            public static readonly string Pattern = @"\bnulte\b|\bførste\b|\banden\b|\bandet\b|\btredje\b|\bfjerde\b|\bfemte\b|\bsjette\b|\bsyvende\b|\bottende\b|\bniende\b|\btiende\b";

            public static string TryGetValue(Group word)   
            {
                string res;
                if (!_ones.TryGetValue(word.Value.ToLower(), out res))
                {
                    return word.Value;
                }
                return res;
            }
        }
        #endregion
    }
}
