/*
 * Applies legal and parliamentary shorthand: paragraph and stk. references, ordinal points, "nr.",
 * letter-coded numbers, "dvs.", list markers and "tusind". Process runs the steps in a fixed order
 * that later patterns rely on. ChangeParagraph produces the "§ N, stk. M" form that FindPoint's
 * last rule expects, and NumberWords runs last on the finished numbers. Most steps convert Ones or
 * Ordinal words through TryGetValue.
 */
using System;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.Logic.TextNormalization
{
    public static class ParliamentNormalization
    {
        /// <summary>
        /// Holds the unit values with (?!\S) appended, so a value counts only as a whole token;
        /// NumberWords uses it to leave "1000" alone before a unit.
        /// </summary>
        private static readonly string measurementValue = MeasurementFinder.ValueBuilder(MeasurementFinder.mesurements, "(?!\\S)");

        public static string Process(string text)
        {
            text = ChangeParagraph(text);
            text = FindPoint(text);
            text = ReduceNumber(text);
            text = LetterFormating(text);
            text = Dvs(text);
            text = Shorten(text);
            text = CreatePoints(text);
            text = Stk(text);
            text = NumberWords(text);
            return text;
        }

        public static string NumberWords(string text)
        {
            // Writes "1000" or "1.000" back as "tusind" when it ends at whitespace, a dot or the
            // end of the text and no unit value follows. The trailing character is kept.
            return Regex.Replace(text, @"\b(1\.?000(\s|\.|$))(?!" + measurementValue + ")", match => "tusind" + match.Groups[2].Value);
        }

        public static string Stk(string text)
        {
            // A number followed by "styk", "stykke" or "stykket" becomes "N stk.", except the
            // literal "et stykke".
            text = Regex.Replace(
                   text,
                   "(" + Constants.Ones.Pattern + "|\\d+) (stykket?|styk)\\b",
                   match =>
                   {
                       if (match.Value == "et stykke")
                       {
                           return match.Value;
                       }
                       return Constants.Ones.TryGetValue(match.Groups[1]) + " stk.";
                   });
            // The reverse order, "stykke N", becomes "stk. N".
            return Regex.Replace(
                   text,
                   "(stykket?|styk) (\\d+|" + Constants.Ones.Pattern + ")",
                   match => "stk. " + Constants.Ones.TryGetValue(match.Groups[2]));
        }

        public static string ChangeParagraph(string text)
        {
            text = Regex.Replace(
                text, // input
                "§ (" + Constants.Ones.Pattern + ")", // match all
                match => "§ " + Constants.Ones.TryGetValue(match.Groups[1])); // replace

            // Rebuilds "§ N" references. An optional comma and "stykke(t)" or "styk" become ",
            // stk. ", and TrimEnd removes the space already added after N. The Ones word and an
            // optional "og" word are then converted, so "§ 5 stykke <word> og <word>" ends as "§
            // 5, stk. <digit> og <digit>".
            return Regex.Replace(
                text, // input
                "(§ \\d+),? (stykket? |styk )?(" + Constants.Ones.Pattern + ")?( og (" + Constants.Ones.Pattern + "))?", // match all
                match =>
                {
                    string replacment = match.Groups[1]?.ToString() + " ";
                    if (match.Groups[2].Success)
                    {
                        replacment = replacment.TrimEnd() + ", stk. ";
                    }
                    if (match.Groups[3].Success)
                    {
                        replacment += Constants.Ones.TryGetValue(match.Groups[3]);
                    }
                    if (match.Groups[5].Success)
                    {
                        replacment += " og " + Constants.Ones.TryGetValue(match.Groups[5]);
                    }
                    return replacment; // replacement
                });
        }

        public static string FindPoint(string text)
        {
            text = Regex.Replace(
                text, // input
                "(" + Constants.Ordinal.Pattern + ") punkt", // match all
                match => Constants.Ordinal.TryGetValue(match.Groups[1]) + " pkt."); // replace

            text = Regex.Replace(
                text, // input
                "punkt (" + Constants.Ones.Pattern + ")", // match all
                match => "punkt " + Constants.Ones.TryGetValue(match.Groups[1])); // replace

            // Normalizes the comma before the point number: "§ 1, stk. 2 3. pkt." becomes "§ 1,
            // stk. 2, 3. pkt.".
            return Regex.Replace(
                text, // input
                @"(§ \d+, stk\. \d+),? (\d+\.) pkt\.", // match all
                match => match.Groups[1].Value + ", " + match.Groups[2].Value + " pkt."); // replace
        }

        public static string Dvs(string text)
        {
            // Skipped when a comma follows, so "det vil sige," is left as it is.
            return Regex.Replace(
                text, // input
                "\\bdet vil sige(?!,)", // match all
                match => "dvs."); // replace
        }

        public static string ReduceNumber(string text)
        {
            // Matching ignores case; the letter code is uppercased and keeps its trailing space
            // before the converted number.
            return Regex.Replace(
                text, // input
                @"(nummer )((?:B|F|L|R|S|V|US|UF) )?(" + Constants.Ones.Pattern + "|\\d+)", // match all
                match => "nr. " + match.Groups[2].Value.ToUpper() + Constants.Ones.TryGetValue(match.Groups[3]), RegexOptions.IgnoreCase); // replace
        }

        public static string LetterFormating(string text)
        {
            return Regex.Replace(
                text, // input
                @"(\b(?:B|F|L|R|S|V|US|UF) )(" + Constants.Ones.Pattern + "|\\d+)", // match all
                match => match.Groups[1].Value.ToUpper() + Constants.Ones.TryGetValue(match.Groups[2]), RegexOptions.IgnoreCase); // replace
        }

        public static string CreatePoints(string text)
        {
            // A Ones word directly before ")" is replaced by its converted value, keeping the
            // parenthesis, for spoken list markers.
            return Regex.Replace(
                text, // input
                "(" + Constants.Ones.Pattern + ")\\)", // match all
                match => Constants.Ones.TryGetValue(match.Groups[1]) + ")", RegexOptions.IgnoreCase); // replace
        }

        public static string Shorten(string text)
        {
            // Acts only at the end of the text and also swallows an optional final dot; the phrase
            // is replaced by its entry in Constants.ABBREVIATION_LIST.
            return Regex.Replace(
                text, // input
                @"(\bmed flere\b|\bmed mere\b|\bmed videre\b)\.?$", // match all
                match =>
                {
                    Constants.ABBREVIATION_LIST.TryGetValue(match.Groups[1].Value, out string result);
                    return result;
                }
                ); // replace
        }
    }
}
