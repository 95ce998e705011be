using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Mibevex.Kaldi.Export
{
    /// <summary>
    /// Exports a transcription to the WebVTT format.
    /// </summary>
    public class ExportToVtt : ExportRecognitionsBase, IRecognitionExporter
    {
        /// <summary>
        /// Gets the default file extension for exported files, which is "<c>vtt</c>".
        /// </summary>
        public const string DefaultFileExtension = "vtt";
        
        /// <summary>
        /// Explicit implementation so the interface reports the same extension as the public
        /// constant.
        /// </summary>
        string IRecognitionExporter.DefaultFileExtension => DefaultFileExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportToVtt"/> class.
        /// </summary>
        /// <param name="textStream">The underlying stream to write the results to.</param>
        public ExportToVtt(TextWriter textStream)
            : base(textStream)
        {
            // A WebVTT file must start with this signature, followed by a blank line before the
            // first cue.
            WriteTextToFile("WEBVTT" + Environment.NewLine + Environment.NewLine);
        }

        /// <inheritdoc />
        public void Write(UtteranceRecognition e)
        {
            WriteTextToFile(CreateOutput(e));
        }

        private string CreateOutput(UtteranceRecognition e)
        {
            string text = string.Join(" ", e.NBestResults[0].Words.Select(w => w.Orthography));

            StringBuilder sb = new StringBuilder();
            // The cue ends at the start plus the length of the best hypothesis. For example, 5 s
            // plus 1.2 s gives 00:00:05.000 --> 00:00:06.200.
            sb.Append(ToVttTime(e.StartTime) + " --> " + ToVttTime(e.StartTime + e.NBestResults[0].Length));
            sb.Append(Environment.NewLine);
            sb.Append(text);
            sb.Append(Environment.NewLine);
            // The blank line closes the cue, so the next one is parsed separately.
            sb.Append(Environment.NewLine);

            return sb.ToString();
        }
        
        private string ToVttTime(TimeSpan time)
        {
            // A time of exactly zero is moved to 100 ms. Any other value is written unchanged.
            if (time == TimeSpan.Zero)
            {
                time += TimeSpan.FromMilliseconds(100);
            }

            // Hours come from TotalHours, so times past a day do not wrap. For example, 1 h 2 min
            // 3.004 s gives "01:02:03.004".
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}.{time.Milliseconds:000}";
        }
    }
}
