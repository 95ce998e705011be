using Mibevex.Sun.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.DanishBuiltInPostProcess.OrdinalNumberNormalization
{
    /// <summary>
    /// A finder for writing ordinal numbers with letters and converts it to numbers
    /// </summary>
    public class OrdinalFinder : Finder
    {
        private readonly Dictionary<string, string> enere;
        private readonly Dictionary<string, string> tiere;
        private readonly Dictionary<string, string> hundrede;
        private string tensPattern;
        private string hundredsPattern;

        /// <summary>
        /// Loads the number resources and calls PatternBuilder
        /// </summary>
        public OrdinalFinder()
        {
            // The hundreds table is the cardinal one, unlike the ordinal ones and tens tables.
            this.enere = FileReader.LoadCsv(Constants.ResourcePath.ORDINAL_ONE);
            this.tiere = FileReader.LoadCsv(Constants.ResourcePath.ORDINAL_TEN);
            this.hundrede = FileReader.LoadCsv(Constants.ResourcePath.CARDINAL_HUNDRED);
            PatternBuilder();
        }

        public override void PatternBuilder()
        {
            tensPattern = PatternBuilder(tiere, @"\b");
            hundredsPattern = PatternBuilder(hundrede, @"\b");
        }

        /// <summary>
        /// Replaces hundreds, tens, ones, dates and classes written with letters
        /// </summary>
        public override string Process(string text, StringBuilder log = null)
        {
            // Hundreds and tens are replaced first, so ReplaceOnes can find a three-digit number
            // followed by an ordinal one.
            text = ReplaceHundreds(text);
            text = ReplaceTens(text);
            text = ReplaceOnes(text);
            text = ReplaceDate(text);
            text = HandleDates(text);
            text = HandleClasses(text);
            return text;
        }


        /// <summary>
        /// This method checks whether the text have a date and replaces the text with numbers
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text</returns>
        public string ReplaceDate(string text)
        {
            var regex = new Regex($@"({Constants.Ordinal.Pattern}) ({Constants.MONTH_PATTERN})", RegexOptions.IgnoreCase);
            text = regex.Replace(text, match =>
            {
                // The regex ignores case, so the match is lower-cased to find its key.
                return enere.Single(x => x.Key == match.Groups[1].Value.ToLower()).Value + " " + match.Groups[2].Value;
            });
            return text;
        }

        /// <summary>
        /// Method that checks what is before and after "i" and replaces the format with correct format
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text</returns>
        public string HandleDates(string text)
        {
            text = Regex.Replace(text, $@"({Constants.Ordinal.Pattern})( i (\d+\.|{Constants.Ordinal.Pattern}))", match =>
            {
                return enere.Single(x => x.Key == match.Groups[1].Value).Value +
                match.Groups[2].Value;
            });

            text = Regex.Replace(text, $@"((\d+\.) i )({Constants.Ordinal.Pattern})", match =>
            {
                return match.Groups[1].Value +
                    enere.Single(x => x.Key == match.Groups[3].Value).Value;
            });

            // Example: "5. i 3. 2020" becomes "5.3.2020"; without a year the dot is dropped, so
            // "5. i 3." gives "5.3".
            var regex = new Regex(@"(\d+\.) i (\d+\.)( (\d{2,4}\b))?");
            text = regex.Replace(text, match =>
            {
                var firstNumber = match.Groups[1].Value;
                var secondNumber = match.Groups[2].Value;
                var thirdNumber = match.Groups[4].Value;
                var combinedNumbers = firstNumber + secondNumber + thirdNumber;
                if (thirdNumber == "")
                {
                    combinedNumbers = combinedNumbers.Remove(combinedNumbers.Length - 1);
                }
                return combinedNumbers;
            });
            return text;
        }

        /// <summary>
        /// This method converts ordinal words before a class into numbers
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text</returns>
        public string HandleClasses(string text)
        {
            return Regex.Replace(text, $@"({Constants.Ordinal.Pattern}) ({Constants.CLASSES})\b", match =>
            {
                return enere.Single(x => x.Key == match.Groups[1].Value).Value +
                " " + match.Groups[2].Value;
            });
        }


        /// <summary>
        /// The method replaces the ordinal ones with digit number format
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text where number words in ordinal form have been converted into a digit text format</returns>
        public string ReplaceOnes(string text)
        {
            // Only numbers with three or more digits qualify, so ones are attached only after a
            // converted hundred.
            var regex = new Regex($@"(\b\d{{3,}})( og)? ({Constants.Ordinal.Pattern})", RegexOptions.IgnoreCase);
            text = regex.Replace(text, match =>
            {
                return match.Groups[1].Value + " " +
                    enere.Single(x => x.Key == match.Groups[3].Value.ToLower()).Value;
            });
            return text;
        }

        /// <summary>
        /// Tho method replaces the ordinal tens with digit number format
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text where number words in ordinal form have been converted into a digit text format</returns>
        public string ReplaceTens(string text)
        {
            //To handle multiple ways of writing tens as "treogtyvende"
            text = Regex.Replace(text, @"fyrre ?tyvende", "fyrrende");
            text = Regex.Replace(text, @"(halvtredsinds ?tyvende|halvtresernes ?tyvende)", "halvtredsende");
            text = Regex.Replace(text, @"(tresinds ?tyvende|tressernes ?tyvende)", "tressende");
            text = Regex.Replace(text, @"(halvfjerdsinds ?tyvende|halvfjerdsernes ?tyvende)", "halvfjerdsende");
            text = Regex.Replace(text, @"(firsinds ?tyvende|firsernes ?tyvende)", "firsende");
            text = Regex.Replace(text, @"(halvfemsinds ?tyvende|Halvfemsernes ?tyvende)", "halvfemsende");

            text = Regex.Replace(text, tensPattern, match =>
            {
                // The match is lower-cased before the lookup, so the table keys must be lower
                // case.
                return tiere.Single(x => x.Key == match.ToString().ToLower()).Value;
            }, RegexOptions.IgnoreCase);
            return text;
        }

        /// <summary>
        /// This method replaces the ordinal hundreds
        /// </summary>
        /// <param name="text">The input text</param>
        /// <returns>The output text where number words in ordinal form have been converted into a digit text format</returns>
        public string ReplaceHundreds(string text)
        {
            text = Regex.Replace(text, hundredsPattern, match =>
            {
                string spelling = match.ToString().ToLower();
                return hundrede.Single(x => x.Key == spelling).Value;
            }, RegexOptions.IgnoreCase);
            return text;
        }
    }
}
