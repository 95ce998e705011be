using System;
using System.Runtime.InteropServices;

namespace Mibevex.Kaldi.Native.Model
{
    /// <summary>
    /// Sequential layout, so the field order must match the native struct. A partial word has no
    /// timing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Native_PartialRecognitionWord
    {
        public int word_id;
        /// <summary>
        /// Length of orthography in bytes.
        /// </summary>
        public int orthography_length;
        /// <summary>
        /// Native UTF-8 text of orthography_length bytes, not null-terminated.
        /// </summary>
        public IntPtr orthography;
    }
}
