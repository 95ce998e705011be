/*
 * Managed form of a partial recognition: a start time plus words, each with an id and a spelling.
 * ToString joins the spellings with single spaces.
 */
using System;

namespace Mibevex.Kaldi
{
    public class PartialUtteranceRecognition
    {
        public TimeSpan StartTime;
        public PartialUtteranceRecognitionWord[] Words;

        public override string ToString()
        {
            return string.Join(" ", Words ?? Array.Empty<PartialUtteranceRecognitionWord>()) ?? "";
        }
    }

    public class PartialUtteranceRecognitionWord
    {
        public int Id;
        public string Orthography;

        public override string ToString()
        {
            return Orthography ?? string.Empty;
        }
    }
}
