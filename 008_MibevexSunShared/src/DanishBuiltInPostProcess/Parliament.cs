/*
 * Rewrites spoken Danish parliamentary and legal references into their written short forms:
 * paragraph signs with subsections, points, numbered items, "stk.", "dvs.", trailing
 * abbreviations, and a lone 1000 as "tusind". Process runs the steps in a fixed order, each on the
 * previous output, and logs once if the text changed. The order matters where one step builds on
 * another. ChangeParagraph turns number words after "§" into digits and "stykke" into ", stk.",
 * and only after that can FindPoint recognise "§ 3, stk. 2" in front of a point.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    public static class Parliament
    {
        /// <summary>
        /// Built once when the type is initialised. NumberWords uses it in a negative lookahead, so
        /// a thousand followed by a measurement from MeasurementFinder's list is not spelled out.
        /// </summary>
        private static readonly string measurementValue = MeasurementFinder.ValueBuilder(MeasurementFinder.mesurements, @"(?!\S)");

        public static string Process(string text, StringBuilder log = null)
        {
            string original = text;

            text = ChangeParagraph(text);
            text = FindPoint(text);
            text = ReduceNumber(text);
            text = LetterFormating(text);
            text = Dvs(text);
            text = Shorten(text);
            text = CreatePoints(text);
            text = Stk(text);
            text = NumberWords(text);

            if (log != null && text != original)
            {
                log.AppendLine($"Danish built-in parliament handler changed '{original}' to '{text}'");
            }

            return text;
        }

        public static string NumberWords(string text)
        {
            // Matches 1000 or 1.000 when it is followed by whitespace, a period that does not
            // start decimals, or the end of the text. Group 2 keeps that follower, so "1000."
            // becomes "tusind." while "1000.5" does not match.
            string value = Regex.Replace(text, $@"\b(1\.?000(\s|\.(?!\d)|$))(?!{measurementValue})", x =>
            {
                return "tusind" + x.Groups[2].Value;
            });

            return value;
        }

        public static string Stk(string text)
        {
            text = Regex.Replace(text, $@"({Constants.Ones.Pattern}|\d+) (stykket?|styk)\b", match => 
            {
                // Only the exact lowercase phrase "et stykke" is left as words. Every other count
                // before stykke, stykket or styk becomes the number followed by "stk.".
                if (match.Value == "et stykke") 
                {
                    return match.Value;
                }
                return Constants.Ones.TryGetValue(match.Groups[1]) + " stk.";
            });

            return Regex.Replace(text, $@"(stykket?|styk) (\d+|{Constants.Ones.Pattern})", match =>
            {
                return "stk. " + Constants.Ones.TryGetValue(match.Groups[2]);
            });
        }

        public static string ChangeParagraph(string text)
        {
            text = Regex.Replace(text, $@"§ ({Constants.Ones.Pattern})", match =>
            {
                return "§ " + Constants.Ones.TryGetValue(match.Groups[1]);
            });

            // Group 3 only accepts number words. So "§ 3 stykke 2" matches just "§ 3 stykke " and
            // becomes "§ 3, stk. ", with the 2 left in place, giving "§ 3, stk. 2". Text with
            // nothing optional, such as "§ 3 er", is returned unchanged.
            return Regex.Replace(text, $@"(§ \d+),? (stykket? |styk )?({Constants.Ones.Pattern})?( og ({Constants.Ones.Pattern}))?", match =>
            {
                string value = match.Groups[1]?.ToString() + " ";
                if (match.Groups[2].Success)
                {
                    value = value.TrimEnd() + ", stk. ";
                }

                if (match.Groups[3].Success)
                {
                    value += Constants.Ones.TryGetValue(match.Groups[3]);
                }

                if (match.Groups[5].Success)
                {
                    value = value + " og " + Constants.Ones.TryGetValue(match.Groups[5]);
                }

                return value;
            });
        }

        public static string FindPoint(string text)
        {
            text = Regex.Replace(text, $@"({Constants.Ordinal.Pattern}) punkt", match =>
            {
                return Constants.Ordinal.TryGetValue(match.Groups[1]) + " pkt.";
            });

            text = Regex.Replace(text, $@"punkt ({Constants.Ones.Pattern})", match =>
            {
                return "punkt " + Constants.Ones.TryGetValue(match.Groups[1]);
            });

            // Joins a paragraph reference and a following point with one comma, so "§ 3, stk. 2 4.
            // pkt." becomes "§ 3, stk. 2, 4. pkt.".
            return Regex.Replace(text, $@"(§ \d+, stk\. \d+),? (\d+\.) pkt\.", match =>
            {
                return match.Groups[1].Value + ", " + match.Groups[2].Value + " pkt.";
            });
        }


        public static string Dvs(string text)
        {
            // A phrase that is already followed by a comma is left as written.
            return Regex.Replace(text, $@"\bdet vil sige(?!,)", match =>
            {
                return "dvs.";
            });
        }

        public static string ReduceNumber(string text)
        {
            return Regex.Replace(text, $@"(nummer )([B|F|L|R|S|V|US|UF] )?({Constants.Ones.Pattern}|\d+)", match =>
            {
                return "nr. " + match.Groups[2].Value.ToUpper() + Constants.Ones.TryGetValue(match.Groups[3]);
            }, RegexOptions.IgnoreCase);
        }

        public static string LetterFormating(string text)
        {
            return Regex.Replace(text, $@"(\b[B|F|L|R|S|V|US|UF] )({Constants.Ones.Pattern}|\d+)", match =>
            {
                return match.Groups[1].Value.ToUpper() + Constants.Ones.TryGetValue(match.Groups[2]);
            }, RegexOptions.IgnoreCase);
        }

        public static string CreatePoints(string text)
        {
            return Regex.Replace(text, $@"({Constants.Ones.Pattern})\)", match =>
            {
                return Constants.Ones.TryGetValue(match.Groups[1]) + ")";
            }, RegexOptions.IgnoreCase);
        }

        public static string Shorten(string text)
        {
            // Matches only at the very end of the text. The optional final period is part of the
            // match, so the result ends with whatever the abbreviation list holds for the phrase.
            text = Regex.Replace(text, "(" + @"\bmed flere\b" + "|" + @"\bmed mere\b" + "|" + @"\bmed videre\b" + ")\\.?$", match =>
            {
                string replacementValue;
                Constants.ABBREVIATION_LIST.TryGetValue(match.Groups[1].Value, out replacementValue);
                return replacementValue;
            });
            return text;
        }
    }
}
