/*
 * Works on a sequence of utterance results. It collects silence spans from the same hypothesis
 * position in each result, and it rewrites word lists so that silences appear as words carrying a
 * given symbol. The aggregate checks for phone and word alignment gate that rewrite, and the
 * largest hypothesis count sets how many positions are rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.Kaldi
{
	public static class RecognitionResultEnumerableExtensions
	{
		/// <summary>
		/// n is a zero-based hypothesis index; results with n or fewer hypotheses are skipped, and
		/// spans are moved by each result's StartTime.
		/// </summary>
		public static IEnumerable<SilenceArea> GetSilenceAreas(this IEnumerable<UtteranceRecognition> recognitionResults, int n)
		{
			var silenceAreas = new List<SilenceArea>();
			foreach (var recognitionResult in recognitionResults)
			{
				if (recognitionResult.NBestResults.Length > n)
				{
					silenceAreas.AddRange(recognitionResult.NBestResults[n].GetSilenceAreas(recognitionResult.StartTime));
				}
			}

			return silenceAreas;
		}

		/// <summary>
		/// Runs only if at least one result has phone timing and one has word timing. Silence spans
		/// are taken without an offset, in the same time base as the word times.
		/// </summary>
		public static void AddSilenceAreasAsWords(this IEnumerable<UtteranceRecognition> recognitionResults, string silenceSymbol)
		{
			if (!recognitionResults.ContainsPhoneAlignment() || !recognitionResults.ContainsWordAlignment())
			{
				return;
			}

			var nBestCount = recognitionResults.CountNBest();
			for (int k = 0; k < nBestCount; k++)
			{
				foreach (var recognitionResult in recognitionResults)
				{
					if (recognitionResult.NBestResults.Length > k)
					{
						var bestResults = recognitionResult.NBestResults[k];
						var silences = bestResults.GetSilenceAreas();
						var wordList = new List<Word>(bestResults.Words);
						for (int i = 0; i < wordList.Count; i++)
						{
							var word = wordList[i];
							var insertIndex = i;
							var end = word.EndTime;
							foreach (var silence in silences)
							{
								// A word that starts inside a silence and runs past it is trimmed
								// to start at the silence end, with a silence word inserted before
								// it; a word from 1.0 s to 1.5 s and a silence from 0.8 s to 1.2 s
								// give silence 1.0–1.2 and word 1.2–1.5.
								if (word.StartTime >= silence.Start && word.StartTime < silence.End && word.EndTime > silence.End)
								{
									var oldStart = word.StartTime;
									word.Length = word.EndTime - silence.End;
									word.StartTime = silence.End;
									wordList.Insert(insertIndex, new Word {Confidence = 1, StartTime = oldStart, Length = silence.End - oldStart, Orthography = silenceSymbol});
									insertIndex++;
								}

								// A word that ends inside a silence is cut at the silence start,
								// and a silence word fills the rest; a word from 1.0 s to 1.5 s
								// and a silence from 1.3 s to 2.0 s give word 1.0–1.3 and silence
								// 1.3–1.5.
								if (word.StartTime < silence.Start && word.EndTime > silence.Start && word.EndTime <= silence.End)
								{
									word.Length = silence.Start - word.StartTime;
									wordList.Insert(insertIndex + 1, new Word {Confidence = 1, StartTime = word.StartTime + word.Length, Length = end - (word.StartTime + word.Length), Orthography = silenceSymbol});
								}
							}
						}

						// Gaps over 50 ms, including the one from zero to the first word, are
						// filled with silence words; a word ending at 2.0 s followed by one at 2.1
						// s gets a 0.1 s silence between them.
						var lastTime = TimeSpan.Zero;
						for (int i = 0; i < wordList.Count; i++)
						{
							var word = wordList[i];
							if (word.StartTime - lastTime > TimeSpan.FromMilliseconds(50))
							{
								wordList.Insert(i, new Word {Confidence = 1, Length = word.StartTime - lastTime, StartTime = lastTime, Orthography = silenceSymbol});
							}

							lastTime = word.EndTime;
						}

						for (int i = 0; i < wordList.Count - 1; i++)
						{
							var word = wordList[i];
							var next = wordList[i + 1];
							// Adjacent silence words are merged by adding their lengths; i--
							// checks the same position again so runs of three or more merge into
							// one.
							if (word.Orthography == silenceSymbol && next.Orthography == silenceSymbol)
							{
								word.Length += next.Length;
								wordList.RemoveAt(i + 1);
								i--;
							}
						}

						// The hypothesis is changed in place, so the caller's results now hold the
						// new word list.
						bestResults.Words = wordList.ToArray();
					}
				}
			}
		}

		public static bool ContainsPhoneAlignment(this IEnumerable<UtteranceRecognition> recognitionResults)
		{
			foreach (var recognitionResult in recognitionResults)
			{
				if (recognitionResult.ContainsPhoneAlignment())
				{
					return true;
				}
			}

			return false;
		}

		public static bool ContainsWordAlignment(this IEnumerable<UtteranceRecognition> recognitionResults)
		{
			foreach (var recognitionResult in recognitionResults)
			{
				if (recognitionResult.ContainsWordAlignment())
				{
					return true;
				}
			}

			return false;
		}

		public static int CountNBest(this IEnumerable<UtteranceRecognition> recognitionResults)
		{
			int n = 0;
			foreach (var recognitionResult in recognitionResults)
			{
				if (recognitionResult.CountNBest() > n)
				{
					n = recognitionResult.CountNBest();
				}
			}

			// Largest hypothesis count over all results; 0 for an empty sequence.
			return n;
		}
	}
}
