/*
 * Turns phone-level silence in recognizer hypotheses into word-level silence entries.
 * GetSilenceAreas collects timed silence phones. AddSilenceAreasAsWords uses them to split words
 * that overlap silence, fills gaps between words with silence words and merges neighbouring
 * silences, then replaces each hypothesis's Words list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.Sun.Shared.Model
{
    public static class HypothesisExtensions
    {
        public const string SilencePhone = "SIL";

        public static string GetPhones(this Hypothesis n)
        {
            return string.Join(" ", n.Phones.Select(w => w.Orthography));
        }

        /// <summary>
        /// Only SIL phones with non-zero length count. The optional offset shifts every start, so a
        /// phone at 0.4 s with a 10 s offset yields Start 10.4.
        /// </summary>
        public static List<SilenceArea> GetSilenceAreas(this Hypothesis n, TimeSpan? recognitionStartTime = null)
        {
            recognitionStartTime = recognitionStartTime ?? TimeSpan.Zero;

            List<SilenceArea> result = new List<SilenceArea>();
            foreach (Phone phone in n.Phones)
            {
                if (phone.Length != 0 && phone.Orthography == SilencePhone)
                {
                    result.Add(new SilenceArea()
                    {
                        Start = recognitionStartTime.Value.TotalSeconds + phone.StartTime,
                        Length = phone.Length
                    });
                }
            }

            return result;
        }

        public static void AddSilenceAreasAsWords(this IEnumerable<Hypothesis> hypotheses, string silenceSymbol)
        {
            foreach (var n in hypotheses)
            {
                // Hypotheses lacking either list are left untouched.
                if (n.Words != null && n.Phones != null)
                {
                    // Called without an offset, so silence times share the words' own time base.
                    List<SilenceArea> silenceAreas = n.GetSilenceAreas();

                    // Inserts go into this new list, not into the original Words collection, which
                    // is replaced at the end.
                    var wordList = new List<Word>(n.Words);
                    for (int i = 0; i < wordList.Count; i++)
                    {
                        Word n1 = wordList[i];
                        int index = i;
                        // The word's end before any trimming; the first case below keeps the end
                        // fixed, so it stays valid for the second case.
                        double end1 = n1.StartTime + n1.Length;

                        foreach (SilenceArea area in silenceAreas)
                        {
                            // If the word starts inside the silence and runs past its End, the
                            // word is moved to start at End and a silence word covering the cut
                            // part is inserted before it. For example, word 1.0–2.0 s with area
                            // Start 0.8 and End 1.3 gives silence 1.0–1.3 and word 1.3–2.0.
                            if (n1.StartTime >= area.Start && n1.StartTime < area.End && n1.StartTime + n1.Length > area.End)
                            {
                                double tmpStartTime = n1.StartTime;
                                n1.Length = (n1.StartTime + n1.Length)  - area.End;
                                n1.StartTime = area.End;

                                wordList.Insert(index, new Word()
                                {
                                    Confidence = 1d,
                                    StartTime = tmpStartTime,
                                    Length = area.End - tmpStartTime,
                                    Orthography = silenceSymbol
                                });
                                // The insert shifted the word one place right, so a later insert
                                // after it uses the new position; the outer loop meets the word
                                // again at i+1.
                                index++;
                            }

                            // If the word starts before the silence and ends inside it, the word
                            // is cut at Start and the overlapped tail becomes a silence word
                            // placed right after it.
                            if (n1.StartTime < area.Start && n1.StartTime + n1.Length > area.Start &&
                                n1.StartTime + n1.Length <= area.End)
                            {
                                n1.Length = area.Start - n1.StartTime;

                                wordList.Insert(index + 1, new Word()
                                {
                                    Confidence = 1d,
                                    StartTime = n1.StartTime + n1.Length,
                                    Length = end1 - (n1.StartTime + n1.Length),
                                    Orthography = silenceSymbol
                                });
                            }

                        }
                    }

                    // In the second pass, any gap over 0.05 s between consecutive words becomes a
                    // silence word, including a gap before the first word measured from 0. For
                    // example, an end at 1.0 followed by a start at 1.2 inserts silence at 1.0
                    // with length 0.2.
                    double endTime = 0;
                    for (int i = 0; i < wordList.Count; i++)
                    {
                        Word n1 = wordList[i];
                        if (n1.StartTime - endTime > 0.05)
                        {
                            // After this insert the current word sits at i+1 and is revisited; its
                            // gap is then zero, so nothing is inserted twice.
                            wordList.Insert(i, new Word()
                            {
                                Confidence = 1d,
                                Length = n1.StartTime - endTime,
                                StartTime = endTime,
                                Orthography = silenceSymbol
                            });
                        }

                        endTime = n1.StartTime + n1.Length;
                    }

                    // In the third pass, consecutive silence words are collapsed into the first by
                    // summing lengths; stepping i back rechecks the grown entry against its new
                    // neighbour.
                    for (int i = 0; i < wordList.Count - 1; i++)
                    {
                        Word n1 = wordList[i];
                        Word word = wordList[i + 1];
                        if (n1.Orthography == silenceSymbol && word.Orthography == silenceSymbol)
                        {
                            n1.Length = n1.Length + word.Length;
                            wordList.RemoveAt(i + 1);
                            i--;
                        }
                    }

                    n.Words = wordList;
                }
            }
        }
    }

    public class Hypothesis
    {
        /// <summary>
        /// transcript as hyp.word_seq in python
        /// </summary>
        [JsonProperty(PropertyName = "transcript")]
        [System.Text.Json.Serialization.JsonPropertyName("transcript")]
        public string Transcript { get; set; }
        /// <summary>
        /// Normalised transcript
        /// </summary>
        [JsonProperty(PropertyName = "processedTranscript")]
        [System.Text.Json.Serialization.JsonPropertyName("processedTranscript")]
        public string ProcessedTranscript { get; set; }
        /// <summary>
        /// from hyp.P / hyp.prob
        /// </summary>
        [JsonProperty(PropertyName = "likelihood")]
        [System.Text.Json.Serialization.JsonPropertyName("likelihood")]
        public double Likelihood { get; set; }
        /// <summary>
        /// Extra special result format from kaldi
        /// </summary>
        [JsonProperty(PropertyName = "words")]
        [System.Text.Json.Serialization.JsonPropertyName("words")]
        public IList<Word> Words { get; set; }
        /// <summary>
        /// Extra special result format from kaldi
        /// </summary>
        [JsonProperty(PropertyName = "phones")]
        [System.Text.Json.Serialization.JsonPropertyName("phones")]
        public IList<Phone> Phones { get; set; }
    }
}
