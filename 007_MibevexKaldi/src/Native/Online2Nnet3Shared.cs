/*
 * Declares the native calls shared by the decoders. These load acoustic and language models from
 * file names passed as unmanaged string pointers, and free those models along with the partial and
 * final recognition results the decoders hand back.
 */
using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native
{
    internal static class Online2Nnet3Shared
    {
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_load_acoustic_model")]
        public static extern IntPtr LoadAcousticModel(IntPtr nnet3_rxfilename);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_free_acoustic_model")]
        public static extern void FreeAcousticModel(IntPtr acoustic_model);

        /// <summary>
        /// Word and phone symbol files load alongside the graph, and the returned handle feeds
        /// decoder creation.
        /// </summary>
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_load_language_model")]
        public static extern IntPtr LoadLanguageModel(IntPtr fst_rxfilename, IntPtr word_syms_rxfilename, IntPtr phone_syms_rxfilename);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_free_language_model")]
        public static extern void FreeLanguageModel(IntPtr language_model);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_free_partial_recognition")]
        public static extern void FreePartialRecognition(IntPtr partial_recognition);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_free_recognition_result")]
        public static extern void FreeRecognitionResult(IntPtr recognition_result);
    }
}
