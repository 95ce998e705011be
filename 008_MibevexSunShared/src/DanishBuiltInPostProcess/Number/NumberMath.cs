/*
 * Merges the digit tokens left by NumberFinder into whole numbers and formats clock times and
 * ages. Process runs GetThousands (folding "1000" multipliers), DoTime, AddNumbers (repeatedly
 * joining neighbouring tokens through CombineNumbers and GetRangeBase) and CombineTwoDigits, in
 * that order. NumberHandler also calls HandleAge and DoTime on their own. Each method maps a
 * string to a string with regexes; long.Parse throws OverflowException on a digit token beyond the
 * long range.
 */
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.Number
{
    public static class NumberMath
    {
        /// <summary>
        ///  Match numbers and replace it. Keep in mind that it wont work with 'numbers and numbers'.
        /// </summary>
        public static string Process(string text)
        {
            text = GetThousands(text);
            text = DoTime(text);
            text = AddNumbers(text);
            return CombineTwoDigits(text);
        }

        public static string HandleAge(string text)
        {
            // "5 årig" and "5årige" become "5-årig" and "5-årige".
            text = Regex.Replace(text, @"(\d+)( |-)?(årigt?e?\b)", delegate (Match match) {
                return match.Groups[1].Value + "-" + match.Groups[3].Value;
            });

            // The same for a ones word still in letters, which is replaced by its lookup value.
            text = Regex.Replace(text, "(" + Constants.Ones.PatternLeftBoundry + @")( |-)?(årigt?e?\b)", delegate (Match match) {
                return Constants.Ones.TryGetValue(match.Groups[1]) + "-" + match.Groups[3].Value;
            });

            return text;
        }

        public static string DoTime(string text)
        {
            // "klokken [er] [zero word] <ones word>" becomes "klokken [er] <value>", with a "0" in
            // front when the zero word is present.
            text = Regex.Replace(text, "(klokken( er)?)( (" + Constants.ZERO + @"))? (" + Constants.Ones.Pattern + ")", delegate (Match match)
            {
                var zero = "";

                if (match.Groups[3].Success)
                {
                    zero = "0";
                }

                return match.Groups[1]?.ToString() + " " + zero + Constants.Ones.TryGetValue(match.Groups[5]);
            });

            // Only a time already in digits is shortened to "kl."; the next step adds the minutes,
            // unless they are already written, as in "kl. 8.30".
            text = Regex.Replace(text, @"klokken (\d+)", "kl. $1");

            // Adds minutes to a digit hour: "kl. 8" becomes "kl. 8.00", "kl. 8 30" becomes "kl.
            // 8.30", and "kl. 8 ti" becomes "kl. 8.10"; the lookahead skips hours that already
            // have ".mm".
            return Regex.Replace(text, @"(klokken er|\bkl\.) (\b\d{1,2}\b)(?!\.\d)( (\b\d{1,2}\b|\bti\b))?", delegate (Match match)
            {
                string rest = match.Groups[4].Value;

                if (match.Groups[4].Success)
                {
                    rest = rest == "ti" ? ".10" : "." + rest;
                }
                else
                {
                    rest = ".00";
                }
                return match.Groups[1]?.ToString() + " " + match.Groups[2].Value + rest;
            });
        }

        public static string GetThousands(string text)
        {
            // Group 1 is a three-digit token, group 2 a one- or two-digit token, group 3 the
            // literal 1000; CalcThousands combines whichever are present.
            var regex = new Regex(@"(\b\d{3}\b )?(\d{1,2} )?(\b1000\b)");

            return regex.Replace(text, delegate (Match match) {
                return CalcThousands(match);
            });
        }

        public static string DoMathWithZero(string text)
        {
            // A lone "0" before a single digit joins it, keeping any number in front: "12 0 5"
            // becomes "12 05". "ti" next to a number becomes "10".
            text = Regex.Replace(text, @"(\d+ )?\b0\b (\b\d\b)", delegate (Match match) {
                return match.Groups[1]?.ToString() + "0" + match.Groups[2]?.ToString();
            });

            text = Regex.Replace(text, @"(\d+ )\bti\b", delegate (Match match) {
                return match.Groups[1]?.ToString() + "10";
            });

            return Regex.Replace(text, @"\bti\b( \d+)", delegate (Match match) {
                return "10" + match.Groups[1]?.ToString();
            });
        }

        public static string CalcThousands(Match match)
        {
            // Group values keep their trailing space; long.Parse accepts trailing whitespace by
            // default.
            string thousand = match.Groups[1].Value;
            string hundred = match.Groups[2].Value;
            string last = match.Groups[3].Value;

            // Both present: "200 50 1000" gives (200 + 50) × 1000 = 250000.
            if (thousand != "" && hundred != "")
            {
                long intA = long.Parse(thousand);
                long intB = long.Parse(hundred);
                long output = (intA + intB) * 1000;
                return output.ToString() ?? "";
            }
            else if (thousand != "" && hundred == "")
            {
                long intA = long.Parse(thousand);
                long intC = long.Parse(last);
                long output = intA * intC;
                return output.ToString() ?? "";
            }
            else if (thousand == "" && hundred != "")
            {
                long intB = long.Parse(hundred);
                long output = intB * 1000;
                return output.ToString() ?? "";
            }
            else
            {
                return last;
            }
        }

        public static string AddNumbers(string inputText)
        {
            var text = DoMathWithZero(inputText);

            // Only digit tokens with no dot on either side take part, so times such as "8.30" are
            // left alone.
            var regex = new Regex(@"(?<!\.)\b\d+\b(?!\.)");

            var noMoreMatchFound = false;
            // After each merge the indices are stale, so the text is rescanned from the start; the
            // loop ends after a full pass with no merge.
            while (!noMoreMatchFound)
            {
                var matches = regex.Matches(text);

                noMoreMatchFound = true;

                for (int i = 0; i < matches.Count - 1; i++)
                {
                    // Only neighbours separated by exactly one character are candidates.
                    if ((matches[i + 1].Index - (matches[i].Index + matches[i].Length)) == 1)
                    {
                        var firstMatch = matches[i].Value;
                        var secondMatch = matches[i + 1].Value;

                        var results = CombineNumbers(firstMatch, secondMatch);

                        // CombineNumbers returns "a b" unchanged when it declines to merge, which
                        // is how no-merge is detected here.
                        if (firstMatch + " " + secondMatch != results)
                        {
                            text = text.Substring(0, matches[i].Index) + results + text.Substring(matches[i + 1].Index + secondMatch.Length);

                            noMoreMatchFound = false;
                            break;
                        }
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// A longer first token is added to the second: "100" and "5" give 105. A shorter first
        /// token is scaled: "5" and "1000" give 5 × 1000 = 5000, and "2" and "1005" give 2 × 1000 +
        /// 1005 = 3005. Equal lengths are not merged.
        /// </summary>
        public static string CombineNumbers(string s1, string s2)
        {
            if (s1.Length > s2.Length)
            {
                long iS1 = long.Parse(s1);
                long iS2 = long.Parse(s2);
                long ret = iS1 + iS2;

                return ret.ToString();
            }
            else if (s1.Length < s2.Length)
            {
                long iS1 = long.Parse(s1);
                long iS2 = long.Parse(s2);

                long range = GetRangeBase(iS2);

                if(range == iS2)
                {
                    long product = iS1 * iS2;
                    return product.ToString();
                }

                long ret = iS1 * range + iS2;

                return ret.ToString();
            }
            else
            {
                return s1 + " " + s2;
            }
        }

        /// <summary>
        /// Returns 100 for exactly 100, otherwise the largest power of 1000 not above the number:
        /// 50 gives 1, 25000 gives 1000, and 3000000 gives 1000000.
        /// </summary>
        public static long GetRangeBase(long number)
        {
            long range = 1;

            if (number == 100)
            {
                return number;
            }

            while (number >= 1000)
            {
                number /= 1000;
                range *= 1000;
            }

            return range;
        }

        public static string CombineTwoDigits(string text)
        {
            // A run of space-separated two-digit tokens is glued together, e.g. "19 84" becomes
            // "1984"; a token followed by a letter or dot is not part of a run, and a trailing
            // space in the match is kept.
            return Regex.Replace(text, @"((\b\d{2}\b)(?![\w.]) ?)+", delegate (Match match) {
                var hasEndingSpace = Regex.IsMatch(match.Value, @" $");

                var result = Regex.Replace(match.Value, " ", "");
                if (!hasEndingSpace)
                {
                    return result;
                }
                else
                {
                    return result + " ";
                }
            });
        }
    }
}
