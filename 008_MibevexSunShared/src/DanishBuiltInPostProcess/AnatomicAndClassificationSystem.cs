/*
 * Rewrites spoken Danish anatomic and classification notations into compact written form. One
 * compiled regex finds a chain of letter-number groups joined by connecting words, with an
 * optional ending word. Inside each hit, number words become digits, and each letter-number group
 * is uppercased and stripped of spaces. Connecting words then become signs and the ending word is
 * hyphenated. For example 'l 4 til 5 niveau' becomes 'L4-5-niveau', and 'c 2 til c 3' becomes
 * 'C2-C3'.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess
{
    /// <summary>
    /// Control anatomic and classification notations
    /// </summary>
    public static class AnatomicAndClassificationSystem
    {
        private static readonly string AllowedLetters = "abcdefghjklmnopqrstuvxyzæ";
        /// <summary>
        /// One or more single letters (or 'th') separated by single spaces, such as 'c' or 't h'; i
        /// and w are not in the allowed set, and without IgnoreCase only lowercase letters match.
        /// </summary>
        private static readonly string LettersRegex = $@"(?<letter>\b(?:th|[{AllowedLetters}])(?: (?:th|[{AllowedLetters}]))*\b)";

        private static readonly string[] NumberWords = new[]
        {
            "nul",
            "en",
            "et",
            "to",
            "tre",
            "fire",
            "fem",
            "seks",
            "syv",
            "otte",
            "ni",
        };

        /// <summary>
        /// Accepts one or two digits or one of the number words, which Process later turns into
        /// digits one by one.
        /// </summary>
        private static readonly string Numbers = "[0-9]|[0-9][0-9]|(?<numberWord>" + string.Join("|", NumberWords) + ")";
        private static readonly string NumbersRegex = $@"\b(?<number>{Numbers})\b";

        private static readonly string NumberRangesRegex = $"{NumbersRegex}(?: til {NumbersRegex})?";
        /// <summary>
        /// A number or number range may come before or after the letter group, so both '4 l' and 'l
        /// 4 til 5' qualify.
        /// </summary>
        private static readonly string NumbersAndLetterRegex = $"(?<numberLetter>{NumberRangesRegex} {LettersRegex}|{LettersRegex} {NumberRangesRegex})";

        private static readonly string[] ConnectingWords = new[]
        {
            "og",
            "til",
            "skråstreg",
        };
        private static readonly string ConnectingWordsRegex = @"\b(?<connectingWord>" + string.Join("|", ConnectingWords) + @")\b";

        private static readonly string[] EndingWords = new[]
        {
            "niveau",
            "led",
            "rod",
            "nerverod",
            "værdi",
            "discus",
            "rodtryk",
        };
        private static readonly string EndingWordsRegex = @"\b(?<endingWord>" + string.Join("|", EndingWords) + @")\b";

        /// <summary>
        /// Chains letter-number groups with connecting words and allows one trailing ending word;
        /// each such chain reaches the replacement callback as one match.
        /// </summary>
        private static readonly string FullRegex = $"{NumbersAndLetterRegex}(?: {ConnectingWordsRegex} {NumbersAndLetterRegex})*(?: {EndingWordsRegex})?";
        private static readonly Regex regex = new Regex(FullRegex, RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex regexLetters = new Regex(LettersRegex, RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex regexNumbersAndLetter = new Regex(NumbersAndLetterRegex, RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// Processes anatomic and classification notations
        /// </summary>
        /// <param name="text">Text to be processed</param>
        /// <returns>Return a string with changes made</returns>
        public static string Process(string text, StringBuilder log = null)
        {
            string origText = text;

            var matches = regex.Matches(text);

            text = regex.Replace(text, match =>
            {
                var val = match.Value;

                // Replace number-words with numbers
                val = Regex.Replace(val, @"\bnul\b", "0");
                // 'et' and 'en' both become 1; every word is matched whole, so 'til' and 'niveau'
                // are left untouched.
                val = Regex.Replace(val, @"\bet\b", "1");
                val = Regex.Replace(val, @"\ben\b", "1");
                val = Regex.Replace(val, @"\bto\b", "2");
                val = Regex.Replace(val, @"\btre\b", "3");
                val = Regex.Replace(val, @"\bfire\b", "4");
                val = Regex.Replace(val, @"\bfem\b", "5");
                val = Regex.Replace(val, @"\bseks\b", "6");
                val = Regex.Replace(val, @"\bsyv\b", "7");
                val = Regex.Replace(val, @"\botte\b", "8");
                val = Regex.Replace(val, @"\bni\b", "9");

                // Each letter-number group is handled on its own: its letters are uppercased, an
                // inner 'til' range becomes '-', then spaces are removed, so 'l 4 til 5' becomes
                // 'L4-5'.
                val = regexNumbersAndLetter.Replace(val, numbersAndLetterMatch =>
                {
                    var numbersAndLetterText = numbersAndLetterMatch.Value;

                    numbersAndLetterText = regexLetters.Replace(numbersAndLetterText, letterMatch =>
                    {
                        // Spaced letters are joined first, so 't h' becomes 'th' and then 'Th'; a
                        // lone letter is simply uppercased.
                        var letterText = letterMatch.Value.Replace(" ", "");

                        // Uppercase the first letter
                        if (letterText.Length > 1)
                        {
                            letterText = letterText.Substring(0, 1).ToUpper() + letterText.Substring(1).ToLower();
                        }
                        else
                        {
                            letterText = letterText.ToUpper();
                        }

                        return letterText;
                    });

                    numbersAndLetterText = ProcessConnectingWords(numbersAndLetterText);

                    return numbersAndLetterText.Replace(" ", "");
                });

                // Runs again on the whole match to handle connecting words between groups, so 'C2
                // til C3' becomes 'C2-C3' and 'C2 og C3' becomes 'C2- og C3'.
                val = ProcessConnectingWords(val);

                // make ending words proper
                foreach (var word in EndingWords)
                {
                    // Only the space before an ending word is replaced, so 'L4-5 niveau' ends as
                    // 'L4-5-niveau'.
                    val = val.Replace(" " + word, "-" + word);
                }

                return val;
            });

            // A log line is written only when the text actually changed.
            if (log != null && text != origText)
            {
                log.AppendLine($"Danish built-in AnatomicAndClassificationSystem [Enabled] changed '{origText}' to '{text}'");
            }

            return text;
        }

        /// <summary>
        /// Replace connecting words with their written signs
        /// </summary>
        /// <param name="numbersAndLetterText">Numbers and Letters</param>
        /// <returns>String with the connecting words replaced</returns>
        private static string ProcessConnectingWords(string numbersAndLetterText)
        {
            // Each word is replaced together with its surrounding spaces; 'skråstreg' and 'til'
            // disappear into their sign, while 'og' stays and only gains a hyphen in front.
            numbersAndLetterText = numbersAndLetterText.Replace(" skråstreg ", "/");
            numbersAndLetterText = numbersAndLetterText.Replace(" og ", "- og ");
            numbersAndLetterText = numbersAndLetterText.Replace(" til ", "-");
            return numbersAndLetterText;
        }
    }
}
