using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native.Model
{
    /// <summary>
    /// Sequential layout, so the field order must match the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Native_PartialRecognition
    {
        public long start_time_in_ms;
        public int number_of_words;
        /// <summary>
        /// Points to number_of_words word entries.
        /// </summary>
        public IntPtr words;
    }
}
