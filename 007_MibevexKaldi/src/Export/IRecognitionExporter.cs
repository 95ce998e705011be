using System;

namespace Mibevex.Kaldi.Export
{
    /// <summary>
    /// Interface for classes that write the results of speech recognition to a file or stream.
    /// </summary>
    public interface IRecognitionExporter : IDisposable
    {
        /// <summary>
        /// Gets the default file extension to use when exporting to a file, without a leading period.
        /// </summary>
        string DefaultFileExtension { get; }

        /// <summary>
        /// Writes the specified results of speech recognition.
        /// </summary>
        /// <param name="e">The results of speech recognition.</param>
        void Write(UtteranceRecognition e);
    }
}
