using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.Sun.Shared.Logic.RecognitionExporter
{
    public class VttExport
    {
        /// <summary>
        /// Calls the callbacks in the order header, one per result, footer. Index counts only
        /// results whose callback ran without throwing.
        /// </summary>
        public string ExportRecognitions(IEnumerable<RecognitionResult> recognitionResults, Action<StringBuilder, RecognitionExportInfo> recognitionToText, Action<StringBuilder> startOfFile, Action<StringBuilder> endOfFile)
        {
            var output = new StringBuilder();
            startOfFile(output);
            var index = 0;
            foreach (var recognition in recognitionResults)
            {
                // SegmentStart and SegmentLength are seconds: start 61.5 and length 2.25 give
                // 00:01:01.500 --> 00:01:03.750.
                var startTime = TimeSpan.FromSeconds(recognition.SegmentStart);
                var duration = TimeSpan.FromSeconds(recognition.SegmentLength);
                var endTime = startTime + duration;
                try
                {
                    recognitionToText(output, new RecognitionExportInfo
                    {
                        StartTime = startTime,
                        Duration = duration,
                        EndTime = endTime,
                        Index = index,
                        FormattedText = recognition.Result.Hypotheses[0].ProcessedTranscript,
                        RecognitionResult = recognition
                    });
                    index++;

                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            endOfFile(output);

            return output.ToString();
        }

        public string ExportVtt(IEnumerable<RecognitionResult> recognitionResults)
        {
            void recognitionToText(StringBuilder output, RecognitionExportInfo info)
            {
                output.Append($"{ToVttTime(info.StartTime)} --> {ToVttTime(info.EndTime)}");
                output.Append(Environment.NewLine);
                var str = info.FormattedText;
                // to have formatting in subtitle we need to save info of new lines in a way there is passed as param to vtt-import in front-end
                // @nyt_afsnit: a time-stamp for vtt is required for the new line to work, so for "\n\n" we use a key to determined in front-end, 
                // and split after export, to have some dummy points without time-stamps when only "\n" between the lines.
                // @nyt_linje: a similar key as the above but this will declare that just an "\n" linebreak is found
                str = Regex.Replace(str, "\n\n", "@nyt_afsnit#");
                str = Regex.Replace(str, "\n", "@ny_linje#");

                output.Append(str);
                output.Append(Environment.NewLine);
                output.Append(Environment.NewLine);
            }
            // The WEBVTT line and a blank line must open the file.
            static void startOfFile(StringBuilder output)
            {
                output.Append("WEBVTT");
                output.Append(Environment.NewLine);
                output.Append(Environment.NewLine);
            }
            static void endOfFile(StringBuilder output)
            {
            }
            return ExportRecognitions(recognitionResults, recognitionToText, startOfFile, endOfFile);
        }

        private string ToVttTime(TimeSpan time)
        {
            // Hours come from TotalHours so times past 24 h are not wrapped: 25 h 3 min gives
            // 25:03:00.000.
            return $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}.{time.Milliseconds:000}";
        }

        public class RecognitionExportInfo
        {
            public RecognitionResult RecognitionResult { get; set; }
            public TimeSpan Duration { get; set; }
            public TimeSpan EndTime { get; set; }
            public TimeSpan StartTime { get; set; }
            public string FormattedText { get; set; }
            public int Index { get; set; }
        }
    }
}
