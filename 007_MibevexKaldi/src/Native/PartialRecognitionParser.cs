/*
 * Converts a native partial recognition result into managed objects. The struct at the given
 * pointer supplies a start time in milliseconds and a word array, which GetWords walks by index.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Mibevex.Kaldi.Native.Model;

namespace Mibevex.Kaldi.Native
{
    internal class PartialRecognitionParser
    {
        public static PartialUtteranceRecognition Parse(IntPtr partialRecognitionPtr)
        {
            var nativeStruct = Marshal.PtrToStructure<Native_PartialRecognition>(partialRecognitionPtr);
            var result = new PartialUtteranceRecognition
            {
                StartTime = TimeSpan.FromMilliseconds(nativeStruct.start_time_in_ms),
                Words = GetWords(nativeStruct.words, nativeStruct.number_of_words)
            };

            return result;
        }

        public static PartialUtteranceRecognitionWord[] GetWords(IntPtr wordsPtr, int numberOfWords)
        {
            // A null word array gives an empty result even when numberOfWords is nonzero.
            if (IntPtr.Zero == wordsPtr)
            {
                return Array.Empty<PartialUtteranceRecognitionWord>();
            }

            var ret = new PartialUtteranceRecognitionWord[numberOfWords];

            var wordSize = Marshal.SizeOf<Native_PartialRecognitionWord>();
            for (int i = 0; i < ret.Length; i++)
            {
                // Elements are contiguous, so word i starts i struct sizes in; with a 16-byte
                // struct, word 2 starts 32 bytes in.
                var nativeStruct = Marshal.PtrToStructure<Native_PartialRecognitionWord>(wordsPtr + wordSize * i);
                // The length counts bytes, so multi-byte UTF-8 characters decode correctly and no
                // terminator is needed.
                var value = new byte[nativeStruct.orthography_length];
                Marshal.Copy(nativeStruct.orthography, value, 0, value.Length);
                ret[i] = new PartialUtteranceRecognitionWord
                {
                    Id = nativeStruct.word_id,
                    Orthography = Encoding.UTF8.GetString(value)
                };
            }

            return ret;
        }
    }
}
