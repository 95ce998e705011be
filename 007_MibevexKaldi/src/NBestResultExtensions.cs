/*
 * Extension helpers that turn one hypothesis into space-separated text and into a list of silence
 * spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.Kaldi
{
	public static class NBestResultExtensions
	{
		public const string SilencePhone = "SIL";

		public static string GetSentence(this NBestResult n)
		{
			return string.Join(" ", n.Words.Select(w => w.Orthography));
		}

		public static string GetPhones(this NBestResult n)
		{
			return string.Join(" ", n.Phones.Select(w => w.Orthography));
		}

		/// <summary>
		/// A span is every phone labelled SilencePhone with nonzero length, moved by
		/// recognitionStartTime (zero by default). Example: a phone at 0.4 s lasting 0.2 s with a
		/// start of 1.0 s gives a span from 1.4 s to 1.6 s.
		/// </summary>
		public static List<SilenceArea> GetSilenceAreas(this NBestResult n, TimeSpan? recognitionStartTime = null)
		{
			recognitionStartTime = recognitionStartTime ?? TimeSpan.Zero;
			var silenceAreas = new List<SilenceArea>();
			foreach (var phone in n.Phones)
			{
				if (phone.Length != TimeSpan.Zero && phone.Orthography == SilencePhone)
				{
					silenceAreas.Add(new SilenceArea {Start = recognitionStartTime.Value + phone.StartTime, Length = phone.Length});
				}
			}

			return silenceAreas;
		}
	}
}
