/*
 * Exports the recognitions of an audio file as a WebVTT file beside that audio file, with the same
 * base name and a .vtt extension. Execute sets IsExporting on the shared RecognizeFromFile and
 * passes ExportUtility a snapshot of the recognitions with the static header and cue writers. A
 * thread-pool task clears the flag about one second later. The command is enabled only while the
 * recognitions collection has items.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Mibevex.Sun.Shared.Logic.RecognitionExporter;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.Logic.Command
{
    public class ExportAudioFileRecognitionToVttCommand : BaseCommand
    {
        private readonly RecognizeFromFile recognizeFromFile;

        public ExportAudioFileRecognitionToVttCommand(RecognizeFromFile RecognizeFromFile)
        {
            recognizeFromFile = RecognizeFromFile;
            // Any change to the collection can switch it between empty and non-empty, so each
            // change raises CanExecuteChanged.
            recognizeFromFile.Recognitions.CollectionChanged += (s, e) => { InvokeCanExecuteChangedEvent(); };
        }

        public override bool CanExecute(object parameter)
        {
            return recognizeFromFile.Recognitions.Count > 0;
        }

        public override void Execute(object parameter)
        {
            recognizeFromFile.IsExporting = true;

            var dir = Path.GetDirectoryName(recognizeFromFile.File);
            // GetDirectoryName returns null for a null or root path, and this early exit never
            // reaches the delayed reset, so the flag is cleared here.
            if (dir == null)
            {
                MessageBox.Show("Failed to get the directory name of: " + recognizeFromFile.File);
                recognizeFromFile.IsExporting = false;
                return;
            }

            // For C:\rec\talk.wav the target is C:\rec\talk.vtt; ToList copies the recognitions,
            // so later changes to the live collection do not reach the export.
            ExportUtility.ExportRecognitions(Path.Combine(dir, Path.GetFileNameWithoutExtension(recognizeFromFile.File) + ".vtt"), "vtt",
                "WebVTT file",
                recognizeFromFile.Recognitions.ToList(),
                WriteRecognition,
                WriteHeader,
                output => { }
            );
            // Fake loading a little extra, so the save indicator do not blink to fast
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                recognizeFromFile.IsExporting = false;
            });
        }

        /// <summary>
        /// Writes one cue as a timing line, the text, a line end and a blank line. Text with line
        /// breaks gets "- " before every line, so "Hi" NewLine "Yes" becomes "- Hi" NewLine "-
        /// Yes".
        /// </summary>
        internal static void WriteRecognition(StringBuilder output, VttExport.RecognitionExportInfo info)
        {
            output.Append(
                $"{ToVttTime(info.StartTime)} --> {ToVttTime(info.EndTime)}");

            output.Append($"{System.Environment.NewLine}");
            string text = info.FormattedText;
            if (text.Contains(System.Environment.NewLine))
            {
                text = "- " + text.Replace(System.Environment.NewLine, System.Environment.NewLine + "- ");
            }

            output.Append($"{text}");

            output.Append($"{System.Environment.NewLine}");

            output.Append($"{System.Environment.NewLine}");
        }

        internal static void WriteHeader(StringBuilder output)
        {
            output.Append("WEBVTT");
            output.Append($"{System.Environment.NewLine}");
            output.Append($"{System.Environment.NewLine}");
        }

        /// <summary>
        /// Uses TotalHours so hours do not wrap at a day: 1 day 2 h 3 min 4.005 s becomes
        /// 26:03:04.005.
        /// </summary>
        private static string ToVttTime(TimeSpan time)
        {
            return
                $"{((int)time.TotalHours).ToString("00")}:{time.Minutes.ToString("00")}:{time.Seconds.ToString("00")}.{time.Milliseconds.ToString("000")}";
        }
    }
}
