/*
 * Flags text that contains any known man's name, woman's name, family name or road name. Four word
 * sets are loaded once per instance, either from fixed resources or from lists of files to include
 * and exclude. Process splits the text into \w+ tokens and checks the sets in the order men,
 * women, last names, roads, stopping at the first hit. Road names are also tried as runs of up to
 * five adjacent tokens glued together without spaces.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Mibevex.Sun.Shared.Constants;
using Mibevex.Sun.Shared.Utilities;

namespace Mibevex.Sun.Shared.Logic.GDPR
{
    public class NameFinder
    {
        /// <summary>
        /// Lookups use each set's own comparer, so how case is handled depends on how FileReader
        /// builds the sets.
        /// </summary>
        readonly HashSet<string> Lastnames;
        readonly HashSet<string> Women;
        readonly HashSet<string> Men;
        readonly HashSet<string> Roadnames;

        public NameFinder()
        {
            Lastnames = FileReader.LoadTxtToHashSet(ResourcePath.NAMES_FAMILY, true);
            Women = FileReader.LoadTxtToHashSet(ResourcePath.NAMES_WOMEN, true);
            Men = FileReader.LoadTxtToHashSet(ResourcePath.NAMES_MEN, true);
            Roadnames = FileReader.LoadTxtToHashSet(ResourcePath.NAMES_ROAD, true);
        }

        /// <param name="disallowLastNameFiles">By passing a List of filepaths, method will return words found in all files passed</param>
        /// <param name="allowLastNameFiles">By passing a List of filepaths, method will remove all words found in these files from the disallowLastNameFiles</param>
        /// <param name="relativePathToDll">By passing true method will look locate the path's from the path of the current dll</param>
        public NameFinder(List<string> disallowLastNameFiles, List<string> allowLastNameFiles,
                          List<string> disallowWomenNameFiles, List<string> allowWomenNameFiles,
                          List<string> disallowMenNameFiles, List<string> allowMenNameFiles,
                          List<string> disallowRoadNameFiles, List<string> allowRoadNameFiles,
                          bool relativePathToDll)
        {
            // Each set is built from its own disallow file list minus the words in its allow file
            // list, as described for the last-name parameters.
            Lastnames = FileReader.LoadTxtToHashSet(disallowLastNameFiles, allowLastNameFiles, relativePathToDll);
            Women = FileReader.LoadTxtToHashSet(disallowWomenNameFiles, allowWomenNameFiles, relativePathToDll);
            Men = FileReader.LoadTxtToHashSet(disallowMenNameFiles, allowMenNameFiles, relativePathToDll);
            Roadnames = FileReader.LoadTxtToHashSet(disallowRoadNameFiles, allowRoadNameFiles, relativePathToDll);
        }

        public bool Process(string text)
        {
            // Each check gets null, so the text is split again for every check. The first set with
            // a hit decides, and the later sets are not consulted.
            if (CheckMen(text, null))
            {
                return true;
            }
            if (CheckWomen(text, null))
            {
                return true;
            }
            if (CheckLastnames(text, null))
            {
                return true;
            }
            if (CheckRoadnames(text, null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find all word matches in string
        /// </summary>
        public MatchCollection FindMatches(string text)
        {
            // A token is a run of letters, digits or underscores, so spaces, hyphens and other
            // punctuation split names; 'a-b' gives two tokens.
            return Regex.Matches(text, @"\w+", RegexOptions.Compiled);
        }
        /// <summary>
        /// Find all word matches in string, unless matches are already given
        /// </summary>
        public MatchCollection FindMatches(string text, MatchCollection matches = null)
        {
            // Calling FindMatches(text) with one argument binds to the overload above, not to this
            // one, so there is no recursion.
            if (matches == null)
            {
                matches = FindMatches(text);
            }
            return matches;
        }

        public bool CheckLastnames(string text, MatchCollection matches = null)
        {
            matches = FindMatches(text, matches);
            // Returns true on the first token found in the set; text with no tokens gives false.
            foreach (var item in matches)
            {
                if (Lastnames.Contains(item.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckWomen(string text, MatchCollection matches = null)
        {
            matches = FindMatches(text, matches);
            foreach (var item in matches)
            {
                if (Women.Contains(item.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckMen(string text, MatchCollection matches = null)
        {
            matches = FindMatches(text, matches);
            foreach (var item in matches)
            {
                if (Men.Contains(item.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckRoadnames(string text, MatchCollection matches = null)
        {
            // An empty road set returns false without splitting the text at all.
            if (Roadnames.Count == 0)
            {
                return false;
            }

            matches = FindMatches(text, matches);
            // For each start token, the token alone and its joins with the next one to four tokens
            // are looked up. For example, 'Ny Vej 5' tries 'Ny', 'NyVej' and 'NyVej5' from the
            // first token, so multi-word road entries must be stored without spaces. Near the end,
            // the missing tokens add nothing and the shorter joins repeat.
            for (int i = 0; i < matches.Count; i++)
            {
                // Current match
                string word = matches[i].ToString();
                // Combined with the next match
                string test = word + (matches.Count > i + 1 ? matches[i + 1].ToString() : "");
                // Combined with the next 2 match
                string test2 = test + (matches.Count > i + 2 ? matches[i + 2].ToString() : "");
                // Combined with the next 3 match
                string test3 = test2 + (matches.Count > i + 3 ? matches[i + 3].ToString() : "");
                // Combined with the next 4 match
                string test4 = test3 + (matches.Count > i + 4 ? matches[i + 4].ToString() : "");
                if (Roadnames.Contains(word) || Roadnames.Contains(test)
                   || Roadnames.Contains(test2) || Roadnames.Contains(test3)
                   || Roadnames.Contains(test4))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
