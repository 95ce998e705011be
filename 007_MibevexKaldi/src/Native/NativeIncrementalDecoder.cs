/*
 * Declares P/Invoke entry points for an incremental decoder, which is created straight from
 * acoustic and language model handles and argc/argv options and released through Free. Its partial
 * and final calls take only the decoder handle and return nothing.
 */
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native
{
    internal static class NativeIncrementalDecoder
    {
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_initialize")]
        public static extern System.IntPtr Initialize(System.IntPtr acoustic_model, System.IntPtr language_model, int argc, System.IntPtr[] argv);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_free")]
        public static extern void Free(System.IntPtr decoder);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_advance")]
        public static extern int Advance(System.IntPtr decoder, float sample_frequency, float[] samples, int number_of_samples);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_get_partial")]
        public static extern void GetPartial(System.IntPtr decoder);

        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_get_final")]
        public static extern void GetFinal(System.IntPtr decoder);

        /// <summary>
        /// Cdecl is set only on this entry; the rest use the DllImport default calling convention.
        /// </summary>
        [DllImport(NativeKaldiLib.Name, EntryPoint = "nnet3_incremental_decoder_end_of_audio", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndOfAudio(System.IntPtr decoder);
    }
}
