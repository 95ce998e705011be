/*
 * Holds one utterance's start time and its N-best results; ToString reports the start and the
 * result count.
 */
namespace Mibevex.Kaldi
{
    public class UtteranceRecognition
    {
        public System.TimeSpan StartTime { get; set; }
        public NBestResult[] NBestResults { get; set; }

        public override string ToString()
        {
            return $"{StartTime} - NBest results: {NBestResults?.Length ?? 0}";
        }
    }
}
