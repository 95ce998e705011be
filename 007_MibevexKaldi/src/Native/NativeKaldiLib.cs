namespace Mibevex.Kaldi.Native
{
    /// <summary>
    /// Class wrapper for the unmanaged libraries KALDI libraries.
    /// </summary>
    public static class NativeKaldiLib
    {
        /// <summary>
        /// The name of the dynamic-link library.
        /// </summary>
        public const string Name = "kaldi-mibevex.dll";
    }
}
