using System;
using System.IO;

namespace Mibevex.Kaldi.Export
{
    /// <summary>
    /// Base for the exporters: writes text to the underlying stream, and on Dispose lets the
    /// exporter finish the file, then flushes and closes the stream.
    /// </summary>
    public abstract class ExportRecognitionsBase : IDisposable
    {
        private readonly TextWriter textStream;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportRecognitionsBase"/> class.
        /// </summary>
        /// <param name="textStream">The underlying stream to write the results to. It is closed on Dispose.</param>
        protected ExportRecognitionsBase(TextWriter textStream)
        {
            this.textStream = textStream;
        }

        protected void WriteTextToFile(string text)
        {
            textStream.Write(text);
        }

        /// <summary>
        /// Called once, on Dispose, before the stream is closed. Exporters that write their body
        /// only at the end override it.
        /// </summary>
        protected virtual void EndOfFile()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                EndOfFile();
                textStream.Flush();
                textStream.Dispose();
            }

            disposed = true;
        }
    }
}
