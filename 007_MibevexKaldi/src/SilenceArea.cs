/*
 * Holds one stretch of silence; End is Start plus Length.
 */
using System;

namespace Mibevex.Kaldi
{
    public class SilenceArea
    {
        public TimeSpan Start { get; set; }
        public TimeSpan Length { get; set; }
        public TimeSpan End => Start + Length;
    }
}
