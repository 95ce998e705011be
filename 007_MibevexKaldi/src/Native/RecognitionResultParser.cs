using System;
using System.Runtime.InteropServices;
using System.Text;
using Mibevex.Kaldi.Native.Model;

namespace Mibevex.Kaldi.Native
{
    internal static class RecognitionResultParser
    {
        /// <summary>
        /// The pointer must refer to a Native_RecognitionResult. Its memory stays owned by the
        /// native side and is only read here.
        /// </summary>
        public static UtteranceRecognition Parse(IntPtr recognitionResultPtr)
        {
            var nativeStruct = Marshal.PtrToStructure<Native_RecognitionResult>(recognitionResultPtr);
            var result = new UtteranceRecognition
            {
                StartTime = TimeSpan.FromMilliseconds(nativeStruct.start_time_in_ms),
                NBestResults = GetNBestResults(nativeStruct.n_best_results, nativeStruct.number_of_n_best_results)
            };

            return result;
        }

        public static NBestResult[] GetNBestResults(IntPtr nBestResultsPtr, int numberOfNBestResults)
        {
            // A null pointer gives an empty array, whatever the count says.
            if (IntPtr.Zero == nBestResultsPtr)
            {
                return Array.Empty<NBestResult>();
            }

            var ret = new NBestResult[numberOfNBestResults];

            var nBestSize = Marshal.SizeOf<Native_NBestResult>();
            for (int i = 0; i < ret.Length; i++)
            {
                var nativeStruct = Marshal.PtrToStructure<Native_NBestResult>(nBestResultsPtr + nBestSize * i);
                ret[i] = new NBestResult
                {
                    Length = TimeSpan.FromMilliseconds(nativeStruct.length_in_ms),
                    Likelihood = nativeStruct.likelihood,
                    Words = GetWords(nativeStruct.words, nativeStruct.number_of_words),
                    Phones = GetPhones(nativeStruct.phones, nativeStruct.number_of_phones)
                };
            }

            return ret;
        }

        public static Word[] GetWords(IntPtr wordsPtr, int numberOfWords)
        {
            if (IntPtr.Zero == wordsPtr)
            {
                return Array.Empty<Word>();
            }

            var ret = new Word[numberOfWords];

            var wordSize = Marshal.SizeOf<Native_Word>();
            for (int i = 0; i < ret.Length; i++)
            {
                var nativeStruct = Marshal.PtrToStructure<Native_Word>(wordsPtr + wordSize * i);
                ret[i] = new Word
                {
                    Id = nativeStruct.word_id,
                    Orthography = GetOrthography(nativeStruct.orthography, nativeStruct.orthography_length),
                    StartTime = TimeSpan.FromMilliseconds(nativeStruct.start_time_in_ms),
                    Length = TimeSpan.FromMilliseconds(nativeStruct.length_in_ms),
                    Confidence = nativeStruct.confidence
                };
            }

            return ret;
        }

        public static Phone[] GetPhones(IntPtr phonesPtr, int numberOfPhones)
        {
            if (IntPtr.Zero == phonesPtr)
            {
                return Array.Empty<Phone>();
            }

            var ret = new Phone[numberOfPhones];

            var phoneSize = Marshal.SizeOf<Native_Phone>();
            for (int i = 0; i < ret.Length; i++)
            {
                var nativeStruct = Marshal.PtrToStructure<Native_Phone>(phonesPtr + phoneSize * i);
                ret[i] = new Phone
                {
                    Id = nativeStruct.phone_id,
                    Orthography = GetOrthography(nativeStruct.orthography, nativeStruct.orthography_length),
                    StartTime = TimeSpan.FromMilliseconds(nativeStruct.start_time_in_ms),
                    Length = TimeSpan.FromMilliseconds(nativeStruct.length_in_ms),
                    Confidence = nativeStruct.confidence
                };
            }

            return ret;
        }

        /// <summary>
        /// orthography_length is in bytes, as for partial words, and the text is not read up to a
        /// null terminator.
        /// </summary>
        private static string GetOrthography(IntPtr orthographyPtr, int orthographyLength)
        {
            var value = new byte[orthographyLength];
            Marshal.Copy(orthographyPtr, value, 0, value.Length);
            return Encoding.UTF8.GetString(value);
        }
    }
}
