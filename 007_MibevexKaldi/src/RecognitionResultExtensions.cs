/*
 * Helpers for a single result: the best sentence, whether any hypothesis carries phone or word
 * timing, and how many hypotheses there are.
 */
using System;

namespace Mibevex.Kaldi
{
	public static class RecognitionResultExtensions
	{
		public static string GetBestSentence(this UtteranceRecognition recognitionResult)
		{
			// Returns an empty string when there are no hypotheses; otherwise uses the first one.
			if (recognitionResult.NBestResults != null && recognitionResult.NBestResults.Length > 0)
			{
				return recognitionResult.NBestResults[0].GetSentence();
			}

			return string.Empty;
		}

		public static bool ContainsPhoneAlignment(this UtteranceRecognition recognitionResult)
		{
			//Search if any of the N-Best results contain phones alignment markers
			foreach (var resultNBest in recognitionResult.NBestResults)
			{
				if (resultNBest.Phones.Length > 0)
				{
					return true;
				}
			}

			return false;
		}

		public static bool ContainsWordAlignment(this UtteranceRecognition recognitionResult)
		{
			foreach (var resultNBest in recognitionResult.NBestResults)
			{
				foreach (var word in resultNBest.Words)
				{
					// Words that all sit at the result start with zero length count as having no
					// timing; any other start or length counts as aligned.
					if (word.StartTime != recognitionResult.StartTime || word.Length != TimeSpan.Zero)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static int CountNBest(this UtteranceRecognition recognitionResult)
		{
			return recognitionResult.NBestResults.Length;
		}
	}
}
