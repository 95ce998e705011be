/*
 * Merges spoken numbers that arrive as separate digit tokens, such as "5 1000" or "20 5", into
 * single numbers, and formats clock times. Process runs four steps in this order: GetThousands
 * (which hands each match to CalcThousands), DoTime, AddNumbers and CombineTwoDigits. AddNumbers
 * first runs DoMathWithZero, then merges pairs through CombineNumbers and GetRangeBase. HandleAge
 * is a separate entry point that Process does not call. No state is shared; each step maps a
 * string to a string.
 */
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.NumberNormalization
{
    public static class NumberMath
    {
        /// <summary>
        /// Order matters: thousands are merged first so "5 1000" style groups become one number
        /// before clock times and pairwise addition see them.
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
            // Hyphenates a number and an age suffix ("årig", "årige", "årigt", "årigte"), digits
            // first and then Ones words converted by TryGetValue, so "5 årig" becomes "5-årig".
            text = Regex.Replace(text, "(\\d+)( |-)?(årigt?e?\\b)",
               match => match.Groups[1].Value + "-" + match.Groups[3].Value);
            return Regex.Replace(text, "(" + Constants.Ones.PatternLeftBoundry + ")( |-)?(årigt?e?\\b)",
               match => Constants.Ones.TryGetValue(match.Groups[1])
               + "-" + match.Groups[3].Value);
        }

        public static string DoTime(string text)
        {
            // A ZERO word before the hour word adds a leading "0" to the converted hour.
            text = Regex.Replace(text, "(klokken( er)?)( (" + Constants.ZERO + "))? (" + Constants.Ones.Pattern + ")",
               match =>
               {
                   string zero = "";
                   if (match.Groups[3].Success)
                   {
                       zero = "0";
                   }

                   return match.Groups[1]?.ToString() + " " + zero + Constants.Ones.TryGetValue(match.Groups[5]);
               });

            // Only a bare "klokken" directly before digits becomes "kl."; "klokken er 8" keeps its
            // words and is handled by the next rule.
            text = Regex.Replace(text, @"klokken (\d+)", "kl. $1");

            // Minutes are one or two digits or the word "ti"; with no minutes ".00" is appended,
            // so "kl. 8" becomes "kl. 8.00". A time already written as "kl. 8.30" is left alone.
            return Regex.Replace(text, "(klokken er|\\bkl\\.) (\\b\\d{1,2}\\b)(?!\\.\\d)( (\\b\\d{1,2}\\b|\\bti\\b))?",
               match =>
               {
                   var minut = match.Groups[4].Value;

                   if (match.Groups[4].Success)
                   {
                       // The word "ti" as minutes means 10, so "kl. 8 ti" gives "kl. 8.10".
                       minut = minut == "ti" ? ".10" : "." + minut;
                   }
                   else
                   {
                       minut = ".00";
                   }

                   return match.Groups[1]?.ToString() + " " + match.Groups[2].Value + minut;
               });
        }

        public static string GetThousands(string text)
        {
            // Groups: optional three-digit number, optional one- or two-digit number, then the
            // 1000 that "tusind" is written as.
            var rx = new Regex(@"(\b\d{3}\b )?(\d{1,2} )?(\b1000\b)");
            return rx.Replace(text, match =>
            {
                return CalcThousands(match);
            });
        }

        /// <summary>
        /// Prepares text for AddNumbers: a standalone 0 is glued to a following single digit ("0 5"
        /// becomes "05"), and "ti" directly after or before a number becomes 10.
        /// </summary>
        public static string DoMathWithZero(string text)
        {
            //Calc zero
            text = Regex.Replace(text, @"(\d+ )?\b0\b (\b\d\b)", match => match.Groups[1]?.ToString() + "0" + match.Groups[2]?.ToString());

            //test ti
            text = Regex.Replace(text, @"(\d+ )\bti\b", match => match.Groups[1]?.ToString() + "10");

            return Regex.Replace(text, @"\bti\b( \d+)", match => "10" + match.Groups[1]?.ToString());
        }

        public static string CalcThousands(Match match)
        {
            string civile = match.Groups[1].Value;
            string hundrede = match.Groups[2].Value;
            string aar = match.Groups[3].Value;

            // With both leading groups, their sum is multiplied by the 1000: "100 20 1000" gives
            // (100 + 20) * 1000 = 120000.
            if (civile != "" && hundrede != "")
            {
                long civileNum = long.Parse(civile);
                long hundredeNum = long.Parse(hundrede);
                long total = (civileNum + hundredeNum) * 1000;
                return total.ToString() ?? "";
            }
            else if (civile != "" && hundrede == "")
            {
                // Only the three-digit group is present: "500 1000" gives 500 * 1000 = 500000.
                long civileNum = long.Parse(civile);
                long aarNum = long.Parse(aar);
                long total = civileNum * aarNum;
                return total.ToString() ?? "";
            }
            else if (civile == "" && hundrede != "")
            {
                // Only the short group is present: "25 1000" gives 25000.
                long hundredeNum = long.Parse(hundrede);
                long total = hundredeNum * 1000;
                return total.ToString() ?? "";
            }

            // With neither, the 1000 is returned unchanged.
            return aar;
        }

        /// <summary>
        /// Repeats until no pair merges. Each pass scans standalone numbers that do not touch a
        /// dot, so "8.00" is skipped. It takes the first neighbours one character apart whose
        /// CombineNumbers result differs from "a b", splices that result in and rescans, because
        /// the old match indices are then stale. For example, "200 30 5" becomes "230 5", then
        /// "235". Each merge removes one number, so the loop ends.
        /// </summary>
        public static string AddNumbers(string inputText)
        {
            string text = DoMathWithZero(inputText);
            bool calcSuccefully = false;
            var rx = new Regex(@"(?<!\.)\b\d+\b(?!\.)");
            while (!calcSuccefully)
            {
                MatchCollection match = rx.Matches(text);
                calcSuccefully = true;

                for (var i = 0; i < match.Count - 1; i++)
                {
                    if ((match[i + 1].Index - (match[i].Index + match[i].Length)) == 1)
                    {
                        string number1 = match[i].Value;
                        string number2 = match[i + 1].Value;
                        string test = CombineNumbers(number1, number2);
                        if (number1 + " " + number2 != test)
                        {
                            text = text.Substring(0, match[i].Index) + test + text.Substring(match[i + 1].Index + number2.Length);
                            calcSuccefully = false;
                            break;
                        }
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Longer first: the second number fills the lower places, so "20 5" gives 25. Shorter
        /// first: if the second is 100 or an exact power of 1000 the two multiply, so "2 100" gives
        /// 200; otherwise the first is scaled by the second's power of 1000 and added, so "3 2500"
        /// gives 5500. Equal lengths come back joined by a space, which AddNumbers reads as no
        /// merge.
        /// </summary>
        public static string CombineNumbers(string s1, string s2)
        {
            //ex. 10 53
            if (s1.Length > s2.Length)
            {
                long num1 = long.Parse(s1);
                long num2 = long.Parse(s2);
                long total = num1 + num2;
                return total.ToString();
            }
            else if (s1.Length < s2.Length)
            {
                long num1 = long.Parse(s1);
                long num2 = long.Parse(s2);
                long range = GetRangeBase(num2);

                if (range == num2)
                {
                    long product = num1 * num2;
                    return product.ToString();
                }

                return (num1 * range + num2).ToString();
            }
            else
            {
                return s1 + " " + s2;
            }
        }

        /// <summary>
        /// 100 is returned as it is; otherwise the result is the largest power of 1000 not above
        /// the number, so 2500 gives 1000 and anything below 1000 gives 1.
        /// </summary>
        public static long GetRangeBase(long number)
        {
            long rangeBase = 1;

            if (number == 100)
            {
                return number;
            }

            while (number >= 1000)
            {
                number /= 1000;
                rangeBase *= 1000;
            }

            return rangeBase;
        }

        /// <summary>
        /// Deletes the spaces inside runs of standalone two-digit numbers that are not followed by
        /// a letter, digit or dot, so "19 84" becomes "1984". A trailing space caught by the match
        /// is put back.
        /// </summary>
        public static string CombineTwoDigits(string text)
        {
            return Regex.Replace(text, @"((\b\d{2}\b)(?![\w.]) ?)+", match =>
            {
                bool endsWithSpace = Regex.IsMatch(match.Value, " $");
                string test = Regex.Replace(match.Value, " ", "");
                if (endsWithSpace)
                {
                    return test + " ";
                }
                else
                {
                    return test;
                }
            });
        }
    }
}
