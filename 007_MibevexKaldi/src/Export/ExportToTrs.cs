using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using Mibevex.Kaldi.Native;

namespace Mibevex.Kaldi.Export
{
    /// <summary>
    /// Exports a transcription to the Transcriber (trs) format.
    /// </summary>
    public class ExportToTrs : ExportRecognitionsBase, IRecognitionExporter
    {
        /// <summary>
        /// Gets the default file extension for exported files, which is "<c>trs</c>".
        /// </summary>
        public const string DefaultFileExtension = "trs";

        /// <summary>
        /// Explicit implementation so the interface reports the same extension as the public
        /// constant.
        /// </summary>
        string IRecognitionExporter.DefaultFileExtension => DefaultFileExtension;
        
        /// <summary>
        /// Orthography the decoder gives to silence. It is also written as a line of its own before
        /// the first Sync when speech does not start at zero.
        /// </summary>
        private const string SilenceSymbol = "#";
        /// <summary>
        /// Every utterance is held until EndOfFile. Section and Turn times need the first and last
        /// results, so nothing can be written earlier.
        /// </summary>
        private readonly List<UtteranceRecognition> recognitionResults = new List<UtteranceRecognition>();
        private readonly int? maximumWordsPerLine;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportToTrs"/> class.
        /// </summary>
        /// <param name="textStream">The underlying stream to write the results to.</param>
        /// <param name="audioFileName">The path to the audio file that was automatically transcribed.</param>
        /// <param name="maximumWordsPerLine">When set, limits the number of words per line to the given value.</param>
        public ExportToTrs(TextWriter textStream, string audioFileName, int? maximumWordsPerLine = null)
            : base(textStream)
        {
            // The header goes out at construction, so it comes before anything EndOfFile writes.
            // The Episode element opened here is closed on every path through EndOfFile.
            WriteTextToFile("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            WriteTextToFile("<!DOCTYPE Trans SYSTEM \"trans-14.dtd\">\n");

            // The audio file name is escaped, so a quote, ampersand or angle bracket stays inside the
            // attribute.
            WriteTextToFile("<Trans version=\"1\" version_date=\"981211\" audio_filename=\"" + SecurityElement.Escape(audioFileName) + "\">\n");
            WriteTextToFile("<Speakers>\n");
            WriteTextToFile("<Speaker id=\"sp1\" name=\"speaker\"/>\n");
            WriteTextToFile("</Speakers>\n");
            WriteTextToFile("<Episode>\n");

            this.maximumWordsPerLine = maximumWordsPerLine;
        }

        /// <inheritdoc />
        public void Write(UtteranceRecognition e)
        {
            // Only buffers the result; all body output happens in EndOfFile.
            recognitionResults.Add(e);
        }

        /// <inheritdoc />
        protected override void EndOfFile()
        {
            // With no results there are no times for a Section, so only the open elements are
            // closed and the document stays well formed.
            if (recognitionResults.Count == 0)
            {
                WriteTextToFile("</Episode>\n");
                WriteTextToFile("</Trans>\n");
                return;
            }

            // Invariant culture keeps the decimal separator a period whatever the machine locale
            // is, for example "12.5" and not "12,5".
            var invariant = CultureInfo.InvariantCulture;

            var startTime = recognitionResults.First().StartTime;
            // The end is the last utterance's start plus the length of its best hypothesis. For
            // example, a start of 10 s and a length of 2.5 s gives 12.5.
            var endTime = recognitionResults.Last().StartTime + recognitionResults.Last().NBestResults[0].Length;

            WriteTextToFile("<Section type=\"report\" startTime=\"" + startTime.TotalSeconds.ToString(invariant) 
                + "\" endTime=\"" + endTime.TotalSeconds.ToString(invariant) + "\">\n");
            WriteTextToFile("<Turn speaker=\"sp1\" startTime=\"" + startTime.TotalSeconds.ToString(invariant) 
                + "\" endTime=\"" + endTime.TotalSeconds.ToString(invariant) + "\">\n");

            var lines = GetTrsResults();

            var isFirst = true;

            foreach (var line in lines)
            {
                // A line at time zero gets no Sync, because the Turn's start already marks it.
                if (isFirst && line.StartTime != System.TimeSpan.Zero)
                {
                    WriteTextToFile(SilenceSymbol + "\n");
                    WriteTextToFile("<Sync time=\"" + line.StartTime.TotalSeconds.ToString(invariant) + "\"/>\n");
                }
                else if (line.StartTime != System.TimeSpan.Zero)
                {
                    WriteTextToFile("<Sync time=\"" + line.StartTime.TotalSeconds.ToString(invariant) + "\"/>\n");
                }
                
                // The line text is written without a newline of its own.
                WriteTextToFile(line.Text);
                isFirst = false;
            }
            
            WriteTextToFile("</Turn>\n");
            WriteTextToFile("</Section>\n");
            WriteTextToFile("</Episode>\n");
            WriteTextToFile("</Trans>\n");
        }

        /// <summary>
        /// Builds the Transcriber lines. With word alignment they follow word start times and the
        /// optional word cap; otherwise each utterance becomes one line at its own start time.
        /// </summary>
        private List<TrsResult> GetTrsResults()
        {
            var lines = new List<TrsResult>();
            
            if (recognitionResults.ContainsWordAlignment())
            {
                foreach (var r in recognitionResults)
                {
                    // Starting at int.MaxValue makes the first timed word of each utterance always
                    // open a new line, even when a cap is set.
                    var wordsOnLine = int.MaxValue;
                    
                    foreach (var word in r.NBestResults[0].Words)
                    {
                        // A new line begins at a word with a non-zero start, or at the first word
                        // that is not silence. With a cap of 3, a line of 3 words makes the next
                        // timed word start a new line.
                        if ((word.StartTime > System.TimeSpan.Zero || (lines.Count == 0 && word.Orthography != SilenceSymbol))
                            && (!maximumWordsPerLine.HasValue || wordsOnLine >= maximumWordsPerLine))
                        {
                            lines.Add(new TrsResult
                            {
                                StartTime = word.StartTime,
                                Text = word.Orthography,
                            });
                            wordsOnLine = 1;
                        }
                        else if (word.Orthography != SilenceSymbol)
                        {
                            // An earlier word has always opened a line here.
                            var lastResult = lines.Last();
                            lastResult.Text = lastResult.Text + " " + word.Orthography;
                            wordsOnLine++;
                        }
                    }
                }

                // Remove duplicates of silence symbols
                for (var i = 0; i < lines.Count - 1; i++)
                {
                    var current = lines[i];
                    var next = lines[i + 1];

                    if (current.Text == SilenceSymbol && next.Text == SilenceSymbol)
                    {
                        lines.RemoveAt(i + 1);
                        // The index steps back so the same position is checked again. A run of
                        // three silence lines therefore collapses to one.
                        i--;
                    }
                }
            }
            else
            {
                foreach (var r in recognitionResults)
                {
                    lines.Add(new TrsResult
                    {
                        StartTime = r.StartTime,
                        Text = r.GetBestSentence()
                    });
                }
            }

            return lines;
        }
        
        /// <summary>
        /// One output line: the time of its Sync marker and the text that follows it.
        /// </summary>
        private class TrsResult
        {
            public System.TimeSpan StartTime { get; set; }
            public string Text { get; set; }
        }
    }
}
