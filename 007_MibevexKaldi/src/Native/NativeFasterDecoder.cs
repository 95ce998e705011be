/*
 * Declares P/Invoke entry points into the native library for one decoder kind. A configuration is
 * built from loaded acoustic and language model handles plus argc/argv-style options, and a
 * decoder is then initialized from that configuration. Samples are pushed in through Advance, and
 * partial and final results come back as pointers through out parameters. Each handle created here
 * has a matching free entry point.
 */
using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native
{
    internal static class NativeFasterDecoder
    {
        /// <summary>
        /// The argc and argv parameters mirror a C-style option list, passed as an array of
        /// unmanaged pointers.
        /// </summary>
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_configuration_initialize")]
        public static extern IntPtr Create_Configuration(IntPtr acoustic_model, IntPtr language_model, int argc, IntPtr[] argv);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_configuration_free")]
        public static extern void Free_Configuration(IntPtr configuration);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_initialize")]
        public static extern IntPtr Initialize(IntPtr configuration);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_free")]
        public static extern void Free(IntPtr decoder);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_advance")]
        public static extern int Advance(IntPtr decoder, float sample_frequency, float[] samples, int number_of_samples);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_set_endpoint_detection")]
        public static extern IntPtr SetEndpointDetection(IntPtr decoder, int argc, IntPtr[] argv);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_get_partial")]
        public static extern void GetPartial(IntPtr decoder, out IntPtr partialResult);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_get_final")]
        public static extern void GetFinal(IntPtr decoder, out IntPtr recognitionResult);

        /// <summary>
        /// Unlike the other entries in this class, this one sets Cdecl explicitly; the rest use the
        /// DllImport default.
        /// </summary>
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_faster_decoder_end_of_audio", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndOfAudio(IntPtr decoder);
    }
}
