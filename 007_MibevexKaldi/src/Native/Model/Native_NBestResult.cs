/*
 * Mirrors a native n-best entry in declared field order; words and phones are raw pointers paired
 * with counts.
 */
using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Native_NBestResult
    {
        public int length_in_ms;
        public double likelihood;
        public int number_of_words;
        public IntPtr words;
        public int number_of_phones;
        public IntPtr phones;
    }
}
