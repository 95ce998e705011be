/*
 * Joins a partial recognition's word spellings with spaces and returns an empty string when there
 * are no words.
 */
using System.Linq;

namespace Mibevex.Kaldi
{
	public static class PartialUtteranceRecognitionExtensions
	{
		public static string GetSentence(this PartialUtteranceRecognition partialUtteranceRecognition)
		{
			if (partialUtteranceRecognition.Words.Length > 0)
			{
				return string.Join(" ", partialUtteranceRecognition.Words.Select(w => w.Orthography));
			}

			return string.Empty;
		}
	}
}
