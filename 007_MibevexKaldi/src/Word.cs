/*
 * Holds one recognized word with its id, spelling, timing and confidence. EndTime adds Length to
 * StartTime, and ToString returns the spelling or empty text.
 */
using System;

namespace Mibevex.Kaldi
{
    public class Word
    {
        public long Id { get; set; }
        public string Orthography { get; set; }

        public TimeSpan StartTime { get; set; }
        public TimeSpan Length { get; set; }
        public TimeSpan EndTime => StartTime + Length;
        public double Confidence { get; set; }
        
        public override string ToString()
        {
            return Orthography ?? string.Empty;
        }
    }
}
