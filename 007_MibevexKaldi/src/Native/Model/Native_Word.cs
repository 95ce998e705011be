/*
 * Mirrors a native word record in declared field order, so moving or retyping a field breaks
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Native_Word
    {
        public int word_id;
        public int orthography_length;
        public IntPtr orthography;
        public int start_time_in_ms;
        public int length_in_ms;
        public double confidence;
    }
}
