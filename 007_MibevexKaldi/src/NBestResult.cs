/*
 * Holds one recognition hypothesis with its length, likelihood, words and phones. ToString joins
 * the word spellings with single spaces, giving empty text when Words is null.
 */
using System;
using System.Linq;

namespace Mibevex.Kaldi
{
    public class NBestResult
    {
        public TimeSpan Length { get; set; }
        public double Likelihood { get; set; }
        public Word[] Words { get; set; }
        public Phone[] Phones { get; set; }

        public override string ToString()
        {
            return string.Join(" ", Words ?? Array.Empty<Word>()) ?? "";
        }
    }
}
