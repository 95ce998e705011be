using System.IO;
using System.Linq;

namespace Mibevex.Kaldi.Export
{
    /// <summary>
    /// Exports a transcription to a plaintext file.
    /// </summary>
    public class ExportToTxt : ExportRecognitionsBase, IRecognitionExporter
    {
        /// <summary>
        /// Gets the default file extension for exported files, which is "<c>txt</c>".
        /// </summary>
        public const string DefaultFileExtension = "txt";

        /// <summary>
        /// Explicit implementation so the interface reports the same extension as the public
        /// constant.
        /// </summary>
        string IRecognitionExporter.DefaultFileExtension => DefaultFileExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportToTxt"/> class.
        /// </summary>
        /// <param name="textStream">The underlying stream to write the results to.</param>
        public ExportToTxt(TextWriter textStream)
            : base(textStream)
        {
            
        }

        /// <inheritdoc />
        public void Write(UtteranceRecognition e)
        {
            // The trailing space keeps one utterance apart from the next, because no line breaks
            // are written.
            WriteTextToFile(CreateOutput(e) + " ");
        }

        private string CreateOutput(UtteranceRecognition e)
        {
            // Only the best hypothesis is used. Its word orthographies are joined by single
            // spaces, and silence symbols are kept.
            return string.Join(" ", e.NBestResults[0].Words.Select(w => w.Orthography));
        }
    }
}
