/*
 * Runs the Danish number post-processing on a text. NumberFinder first turns spelled numbers into
 * digit tokens; if that changed the text, RemoveAndWord cleans "og" between the digits and
 * NumberMath merges adjacent tokens, and otherwise only clock times are formatted. Ages, decades,
 * decimal commas, ranges and fractions are then rewritten in that order, and the optional log gets
 * a before-and-after line when anything changed. InsertDots and FindBloodPresure are separate
 * steps that Process does not call. The static pattern and decade table are built on first use
 * from MeasurementFinder and a CSV resource.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.Number
{
    public static class NumberHandler
    {
        /// <summary>
        /// Measurement-unit pattern anchored with "$"; InsertDots tests the word after a number
        /// against it.
        /// </summary>
        static readonly string ValuePattern = MeasurementFinder.ValueBuilder(MeasurementFinder.mesurements, "$");

        static readonly IDictionary<string, string> decates = Utilities.FileReader.LoadCsv(Constants.ResourcePath.DECATES);

        public static string Process(string text, StringBuilder log = null)
        {
            var ret = NumberFinder.Process(text);

            // Equal text means no spelled-number replacement applied, so the merging steps are
            // skipped and only DoTime runs.
            if (ret == text)
            {
                ret = NumberMath.DoTime(ret);
            }
            else
            {
                // RemoveAndWord must come first: NumberMath.AddNumbers only merges digit tokens
                // that are one character apart, so an "og" left between them would block the
                // merge.
                ret = RemoveAndWord(ret);
                ret = NumberMath.Process(ret);
            }

            ret = NumberMath.HandleAge(ret);
            ret = FindDecates(ret);
            ret = RemoveSpaceAroundComma(ret);
            ret = FindRange(ret);
            ret = FindFraction(ret);

            if (log != null && text != ret)
            {
                log.AppendLine($"Danish built-in number handling changed '{text}' to '{ret}'");
            }

            return ret;
        }

        public static string FindDecates(string text)
        {
            text = Regex.Replace(text, Constants.DECATE_PATTERN, delegate (Match match)
            {
                decates.TryGetValue(match.Value, out var value);
                return value;
            }, RegexOptions.IgnoreCase);

            // A number followed by a separate "erne" is glued with an apostrophe, e.g. "80 erne"
            // becomes "80'erne".
            return Regex.Replace(text, @"(\d+) (erne)", "$1'erne", RegexOptions.IgnoreCase);
        }

        public static string RemoveSpaceAroundComma(string text)
        {
            // A number or ones word, then a komma word or the @komma# marker, then another number
            // or ones word, collapse to "a,b" with no spaces; both sides go through
            // Constants.Ones.TryGetValue.
            text = Regex.Replace(text, "(" + Constants.Ones.Pattern + @"|\d+) (\bkomma\b|@komma#) (\d+|" + Constants.Ones.Pattern + @")", delegate (Match match) {
                var before = Constants.Ones.TryGetValue(match.Groups[1]);
                var after = Constants.Ones.TryGetValue(match.Groups[3]);

                return before + "," + after;
            }, RegexOptions.IgnoreCase);

            return text;
        }

        public static string RemoveAndWord(string text)
        {
            /**
             * Add and with grouping
             */
            if (Regex.IsMatch(text, @"\b((?:\d{1} \d{4}|\d{2} \d{3})) (og )?(\d{1,2}) og ((?:\d{1} \d{4}|\d{2} \d{3})) (og) (\d{1,2})\b"))
            {
                var matchText = text;

                while (true)
                {
                    // Drops the optional "og" after the first group and the "og" before the last
                    // small number, e.g. "12 345 og 6 og 12 345 og 7" becomes "12 345 6 og 12 345
                    // 7"; the loop repeats until a pass changes nothing and returns that text.
                    var newMatchText = Regex.Replace(matchText, @"\b((?:\d{1} \d{4}|\d{2} \d{3})) (og )?(\d{1,2}) og ((?:\d{1} \d{4}|\d{2} \d{3})) (og) (\d{1,2})\b", delegate (Match match)
                    {
                        return $"{match.Groups[1].Value} {match.Groups[3].Value} og {match.Groups[4].Value} {match.Groups[6].Value}";
                    });

                    if (newMatchText == matchText)
                    {
                        return newMatchText;
                    }

                    matchText = newMatchText;
                }
            }
            else if (Regex.IsMatch(text, @"(\b\d{7}) og (\d{1,3} )?(og )?(\d{1,2} )?(\d{7})"))
            {
                text = Regex.Replace(text, @"(.*(\b\d{7})) og ((\d{1,3} )?(og )?(\d{1,2} )?(\d{7}).*)", delegate (Match match) {
                    return Remove(match.Groups[1].Value) + " og " + Remove(match.Groups[3].Value);
                });
            }
            else if (Regex.IsMatch(text, @"(\b\d{4})( \d{3})? og (\d{1,3} )?(og )?(\d{1,2} )?(\d{4})"))
            {
                text = Regex.Replace(text, @"(.*(\b\d{4})( \d{3})?) og ((\d{1,3} )?(og )?(\d{1,2} )?(\d{4}).*)", delegate (Match match) {
                    return Remove(match.Groups[1].Value) + " og " + Remove(match.Groups[4].Value);
                });
            }
            else if (Regex.IsMatch(text, @"(\b\d{1,2} \d{3}) og (\d{1,2} \d{3})"))
            {
                text = Regex.Replace(text, @"(.*(\b\d{1,2} \d{3})) og ((\d{1,2} \d{3}).*)", delegate (Match match) {
                    return Remove(match.Groups[1].Value) + " og " + Remove(match.Groups[3].Value);
                });
            }
            else
            {
                // No list pattern matched, so Remove handles the whole text.
                text = Remove(text);
            }

            return text;
        }

        /// <summary>
        /// Keeps "og" between two numbers with the same digit count, as they are taken to be
        /// separate numbers, and drops it otherwise so they can merge, e.g. "100 og 5" becomes "100
        /// 5" while "5 og 6" stays. Group 2 takes the rest of the line, so each call handles the
        /// first "og" and recurses on the remainder.
        /// </summary>
        public static string Remove(string text)
        {
            return Regex.Replace(text, @"(\d+) og ((\d+).*)", delegate (Match match) {
                var leftNumber = match.Groups[1].Value;
                var rest = match.Groups[2].Value;
                var rightNumber = match.Groups[3].Value;

                if (leftNumber.Length == rightNumber.Length)
                {
                    return leftNumber + " og " + Remove(rest);
                }

                return leftNumber + " " + Remove(rest);
            });
        }

        /// <summary>
        ///    Add a dot before all thousands, for all groups of each space-separated word, without touching digits after a comma.
        /// </summary>
        public static string InsertDots(string text, StringBuilder log = null)
        {
            var beginning = text;
            var textList = text.Split(' ');

            for (int i = 0; i < textList.Length; i++)
            {
                // Tokens starting with "0" are skipped, and a token that looks like a year (1000
                // to 2099) is skipped unless the next word is a measurement unit, "mio." or
                // "mia.".
                if(!textList[i].StartsWith("0") && (!Regex.IsMatch(textList[i], @"\b(1\d{3}|20\d{2})\b") || (i + 1 < textList.Length && Regex.IsMatch(textList[i + 1], ValuePattern + "|mio\\.|mia\\."))))
                {
                    // Puts a dot after every digit that is followed by whole groups of three
                    // digits up to a word boundary, e.g. "1234567" becomes "1.234.567"; the
                    // lookbehind leaves digits after a comma untouched.
                    textList[i] = Regex.Replace(textList[i], @"(?<!\d+?,)(\d)(?=(\d{3})+\b)", delegate (Match match) {
                        return match.Groups[1].Value + ".";
                    });
                }
            }

            var end = string.Join(" ", textList);

            if (log != null && beginning != end)
            {
                log.AppendLine("Danish built-in insert dots in numbers [Enabled] changed '" + beginning + "' to '" + end + "'");
            }

            return end;
        }

        public static string FindRange(string text)
        {
            /**
             * 'kl. 13.30 til kl. 14.30' becomes 'kl. 13.30-14.30', 'kl. 13 til 14' becomes 'kl. 13-14.00'
             */
            text = Regex.Replace(text, @"\b((kl\. )([01]?\d|2[0-3]))(\.?[0-5]\d)? til( kl\.)? ([01]?\d|2[0-3])((\.)?[0-5]\d)?\b", delegate (Match match) {
                // Group 6 is the end hour, group 7 its optional minutes with an optional dot,
                // group 8 that dot. For "kl. 13 til 1430" the end becomes "14" + "." + "30",
                // giving "kl. 13-14.30".
                var end = match.Groups[6].Value;

                end += (match.Groups[8].Success ? "" : ".");
                end += (match.Groups[7].Success ? match.Groups[7].Value : "00");

                return match.Groups[1].Value + match.Groups[4].Value + "-" + end;
            });

            /**
             * Same as above, where the end hour is still a spelled-out single digit, optionally followed by minutes
             */
            text = Regex.Replace(text, @"\bkl\. ([01]?\d|2[0-3])(\.?[0-5]\d)? til( kl\.)? (" + Constants.Ones.Pattern + @")( ([0-5]\d))?\b", delegate (Match match) {
                // The start hour and minutes are copied as written; only the end gets a dot
                // inserted before its minutes.
                string start = match.Groups[1].Value + match.Groups[2].Value;
                string end = Constants.Ones.TryGetValue(match.Groups[4]);
                if (match.Groups[6].Success)
                {
                    end = end + '.' + match.Groups[6].Value;
                }
                return "kl. " + start + "-" + end;
            });

            /**
            * 'femten til 17 spillere'
            */
            text = Regex.Replace(text, @"\b(\d\d+) til (\d\d+)\b", "$1-$2");

            // The lookbehind leaves "fra X til Y" untouched, and the exact lowercase phrase "en
            // til en" is kept as words.
            text = Regex.Replace(text, @"(?<!fra )(" + Constants.Ones.Pattern + @") til (" + Constants.Ones.Pattern + @")\b", delegate (Match match){
                var matchVal = match.Value;
                if(matchVal == "en til en")
                {
                    return matchVal;
                }
                else
                {
                    return Constants.Ones.TryGetValue(match.Groups[1]) + "-" + Constants.Ones.TryGetValue(match.Groups[2]);
                }
            });

            return Regex.Replace(text, @"(" + Constants.Ones.Pattern + @") til (\d+)\b", delegate (Match match)
            {
                string number = Constants.Ones.TryGetValue(match.Groups[1]);
                string restNumber = match.Groups[2].Value;

                // A four-digit end is read as a time, e.g. "1430" becomes "14.30".
                restNumber = Regex.Replace(restNumber, @"\b(\d\d)(\d\d)\b", "$1.$2");

                return number + "-" + restNumber;
            });
        }

        public static string FindBloodPresure(string text, StringBuilder log = null)
        {
            // Two- or three-digit numbers around "over" become a slash pair, e.g. "120 over 80"
            // becomes "120/80".
            var end = Regex.Replace(text, @"\b(\d{2,3}) over (\d{2,3})\b", @"$1/$2");

            if (log != null && text != end)
            {
                log.AppendLine("Danish built-in blood presure is [Enabled] changed '" + text + "' to '" + end + "'");
            }

            return end;
        }

        public static string FindFraction(string text) {
            // Matches a chain of ones words or digits separated by the @skråstreg# marker; the
            // repeated group 2 keeps one capture per right-hand term.
            return Regex.Replace(text, "(" + Constants.Ones.Pattern + @"|\d)(?: @skråstreg# ("+ Constants.Ones.Pattern + @"|\d))+", delegate(Match match) {
                var result = "";

                // Starts at group 1 to skip the whole match, then turns every capture into its
                // value followed by the separator.
                for (int i = 1; i < match.Groups.Count; i++)
                {
                    foreach(var capture in match.Groups[i].Captures)
                    {
                        var number = Constants.Ones.TryGetValue(capture.ToString());
                        result = result + number + " @skråstreg# ";
                    }
                }

                // 13 is the length of the " @skråstreg# " separator, so this removes only the
                // trailing one.
                result = result.Substring(0, result.Length - 13);

                return result;
            });
        }
    }
}
