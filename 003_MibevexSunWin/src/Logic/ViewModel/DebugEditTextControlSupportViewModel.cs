/*
 * Polls a set of text-box readers once per second on a background task and publishes each reader's
 * result as a bindable property, so their results can be shown side by side. StartCommand sets
 * IsRunning, starts the IAccessible2 reader and launches Run; StopCommand and Dispose clear
 * IsRunning, which Run checks both while waiting and before each scan. While waiting,
 * TimeTillNextScan climbs from 0 toward 100. While reading, IsReadingTextboxes is true. OCR
 * results carry bitmaps, so they are swapped on the UI dispatcher and the replaced bitmaps are
 * disposed; two commands let the current OCR bitmaps be saved through a file dialog.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Mibevex.Sun.TextBoxReader;
using Mibevex.Sun.TextBoxReader.IAccessible2;
using Mibevex.Sun.TextBoxReader.JavaAccessBridge;
using Mibevex.Sun.TextBoxReader.MSAA;
using Mibevex.Sun.TextBoxReader.Ocr;
using Mibevex.Sun.TextBoxReader.Ocr.Models;
using Mibevex.Sun.TextBoxReader.UiAutomation;
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.Sun.TextBoxReader.WindowsMessages;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public class DebugEditTextControlSupportViewModel : ViewModelBase
    {
        private bool _IsRunning;
        private TextBoxResult _WordResult = new TextBoxResult();
        private TextBoxResult _TsfResult = new TextBoxResult();
        private TextBoxResult _UiAutomationResult = new TextBoxResult();
        private TextBoxResult _IAccessible2Result = new TextBoxResult();
        private TextBoxResult _JavaAccessBridgeResult = new TextBoxResult();
        private TextBoxResult _ValuePatternWmEmResult = new TextBoxResult();
        private TextBoxResult _WindowMessagesResult = new TextBoxResult();
        private TextBoxResult _MsaaResultValue = new TextBoxResult();
        private TextBoxResult _MsaaResultName = new TextBoxResult();
        /// <summary>
        /// Starts with a non-null inner TextBoxResult, matching the other result fields, so nothing
        /// bound to OcrResult.TextBoxResult sees null before the first scan.
        /// </summary>
        private OcrTextBoxResult _OcrResult = new OcrTextBoxResult { TextBoxResult = new TextBoxResult() };
        /// <summary>
        /// Passed to the OCR reader on every scan, so a change here takes effect on the next scan.
        /// </summary>
        private OcrConfiguration _OcrDebugPaintConfiguration = new OcrConfiguration();
        private double _OcrImageScale = 2.0;
        private bool _IsReadingTextboxes;
        /// <summary>
        /// Holds the percentage of the current wait that has elapsed, rising from 0 to just under
        /// 100, not a time remaining.
        /// </summary>
        private int _TimeTillNextScan;

        private readonly IAccessible2TextReader iaccessible2TextReader;
        private readonly JavaAccessBridgeTextBoxReader javaTextBoxReader;
        private readonly UIAutomationTextReader uiAutomationTextReader = new UIAutomationTextReader();
        private readonly ValuePatternWmEmTextReader valuePatternWmEmTextReader = new ValuePatternWmEmTextReader();
        private readonly WindowsMessagesTextReader windowsMessagesTextReader = new WindowsMessagesTextReader();
        private readonly MsaaTextReader msaaTextReader = new MsaaTextReader();
        private readonly OcrTextBoxReader ocrTextReader = new OcrTextBoxReader();

        private readonly Mibevex.Sun.TextBoxReader.Tsf.TsfTextReader tsfTextReader;

        public DebugEditTextControlSupportViewModel(
            IAccessible2ProxyFiles files,
            Mibevex.Sun.TextBoxReader.Tsf.TsfTextReader tsfTextReader,
            ILogger<DebugEditTextControlSupportViewModel> logger)
        {
            this.tsfTextReader = tsfTextReader;
            javaTextBoxReader = new JavaAccessBridgeTextBoxReader(logger: logger);
            iaccessible2TextReader = new IAccessible2TextReader(files.Proxy32File, files.Proxy64File);
            StartCommand = new RelayCommand(o =>
            {
                // A second start while running returns here, so at most one Run loop is started by
                // this command.
                if (IsRunning)
                {
                    return;
                }

                // IsRunning is set before Task.Run so the loop's first check already sees true.
                IsRunning = true;
                // The IAccessible2 reader is started before the loop can call GetTextBox on it;
                // StopCommand and Dispose stop it again.
                iaccessible2TextReader.Start();
                Task.Run(Run);
            });
            StopCommand = new RelayCommand(o =>
            {
                // Run stops at its next check, not at once; a scan already under way still
                // finishes and assigns its results.
                IsRunning = false;
                iaccessible2TextReader.Stop();
            });
            SaveOcrOriginalImageCommand = new RelayCommand(o =>
            {
                // Both save commands do nothing until a scan has produced the bitmap in question.
                if (OcrResult != null && OcrResult.OriginalBitmap != null)
                {
                    SaveImage(OcrResult.OriginalBitmap, OcrResult.TextBoxResult.ProcessName);
                }
            });
            SaveOcrDebugImageCommand = new RelayCommand(o =>
            {
                if (OcrResult != null && OcrResult.DebugBitmap != null)
                {
                    SaveImage(OcrResult.DebugBitmap, OcrResult.TextBoxResult.ProcessName);
                }
            });
        }

        public bool IsRunning
        {
            get => _IsRunning;
            set => SetField(ref _IsRunning, value);
        }

        public RelayCommand StartCommand { get; private set; }

        public RelayCommand StopCommand { get; private set; }

        public RelayCommand SaveOcrOriginalImageCommand { get; private set; }

        public RelayCommand SaveOcrDebugImageCommand { get; private set; }

        public TextBoxResult WordResult
        {
            get => _WordResult;
            set => SetField(ref _WordResult, value);
        }

        public TextBoxResult TsfResult
        {
            get => _TsfResult;
            set => SetField(ref _TsfResult, value);
        }

        public TextBoxResult UiAutomationResult
        {
            get => _UiAutomationResult;
            set => SetField(ref _UiAutomationResult, value);
        }

        public TextBoxResult IAccessible2Result
        {
            get => _IAccessible2Result;
            set => SetField(ref _IAccessible2Result, value);
        }

        public TextBoxResult JavaAccessBridgeResult
        {
            get => _JavaAccessBridgeResult;
            set => SetField(ref _JavaAccessBridgeResult, value);
        }

        public TextBoxResult ValuePatternWmEmResult
        {
            get => _ValuePatternWmEmResult;
            set => SetField(ref _ValuePatternWmEmResult, value);
        }

        public TextBoxResult WindowMessagesResult
        {
            get => _WindowMessagesResult;
            set => SetField(ref _WindowMessagesResult, value);
        }

        public TextBoxResult MsaaResultValue
        {
            get => _MsaaResultValue;
            set => SetField(ref _MsaaResultValue, value);
        }

        public TextBoxResult MsaaResultName
        {
            get => _MsaaResultName;
            set => SetField(ref _MsaaResultName, value);
        }

        public OcrTextBoxResult OcrResult
        {
            get => _OcrResult;
            set => SetField(ref _OcrResult, value);
        }

        public OcrConfiguration OcrDebugPaintConfiguration
        {
            get => _OcrDebugPaintConfiguration;
            set => SetField(ref _OcrDebugPaintConfiguration, value);
        }

        public double OcrImageScale
        {
            get => _OcrImageScale;
            set => SetField(ref _OcrImageScale, value);
        }

        public bool IsReadingTextboxes
        {
            get => _IsReadingTextboxes;
            set => SetField(ref _IsReadingTextboxes, value);
        }

        public int TimeTillNextScan
        {
            get => _TimeTillNextScan;
            set => SetField(ref _TimeTillNextScan, value);
        }

        /// <summary>
        /// Suggests a file name made of the process name and a local timestamp in
        /// yyyy-MM-dd_HH-mm-ss form, then writes the bitmap as BMP only if the user confirms the
        /// dialog.
        /// </summary>
        private void SaveImage(Bitmap bitmap, string processName)
        {
            using (var saveAs = new SaveFileDialog())
            {
                saveAs.Filter = "Bitmap Image|*.bmp";
                saveAs.Title = "Save an Image File";
                var timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                // All characters that are invalid in a file name are escaped and placed in one
                // regex character class, so each is replaced by "_"; a null process name yields a
                // name that starts with "-".
                saveAs.FileName =
                    Regex.Replace(
                        $"{processName}-{timestamp}.bmp",
                        $"[{Regex.Escape(new string(Path.GetInvalidFileNameChars()))}]",
                        "_");
                if (saveAs.ShowDialog() == DialogResult.OK)
                {
                    bitmap.Save(saveAs.FileName, ImageFormat.Bmp);
                    System.Windows.Forms.MessageBox.Show("Image saved successfully!", "Saved", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }
        }

        private async Task Run()
        {
            // nextScanTime is reset at the top of each pass, so the one-second wait starts after
            // the previous scan ends and the scan time adds to the period.
            var timeBetweenScans = TimeSpan.FromSeconds(1);
            var nextScanTime = DateTime.Now + timeBetweenScans;
            while (IsRunning)
            {
                nextScanTime = DateTime.Now + timeBetweenScans;

                while (nextScanTime > DateTime.Now && IsRunning)
                {
                    var timeSpan = nextScanTime - DateTime.Now;
                    // With 0.25 s left of the 1 s wait: 1 - 0.25 / 1 = 0.75, so TimeTillNextScan
                    // becomes 75.
                    var timePassed = 1 - timeSpan.TotalSeconds / timeBetweenScans.TotalSeconds;
                    TimeTillNextScan = (int)(timePassed * 100);
                    // A 10 ms step keeps the progress value smooth and means a stop is noticed
                    // within about 10 ms during the wait.
                    await Task.Delay(10);
                }

                // Checked again after the wait so a stop during the wait skips the scan.
                if (!IsRunning)
                {
                    break;
                }

                IsReadingTextboxes = true;

                // The readers run one after another on the background task and these results are
                // assigned from that task; only the OCR result is marshalled to the UI dispatcher.
                WordResult = GetWordResult();
                TsfResult = GetTsfResult();
                UiAutomationResult = uiAutomationTextReader.GetTextBox();
                JavaAccessBridgeResult = javaTextBoxReader.GetTextBox();
                ValuePatternWmEmResult = valuePatternWmEmTextReader.GetTextBox();
                WindowMessagesResult = windowsMessagesTextReader.GetTextBox();
                IAccessible2Result = iaccessible2TextReader.GetTextBox();

                // The OCR result goes through ReplaceOcrResult because it owns bitmaps that must
                // be disposed once replaced.
                ReplaceOcrResult(ocrTextReader.GetDebugTextBox(OcrDebugPaintConfiguration));

                // Both MSAA reads use the one reader and switch its Field first, so they must stay
                // sequential and not overlap.
                UpdateMsaaValue();
                UpdateMsaaName();

                IsReadingTextboxes = false;
            }
        }

        /// <summary>
        /// Publishes a new OCR result on the UI dispatcher and disposes the bitmaps of the result
        /// it replaces; when there is no dispatcher or it is shutting down, the new bitmaps are
        /// disposed instead, since nothing will show them.
        /// </summary>
        private void ReplaceOcrResult(OcrTextBoxResult newResult)
        {
            var dispatcher = (System.Windows.Application.Current as System.Windows.Application)?.Dispatcher;

            if (dispatcher == null || dispatcher.HasShutdownStarted)
            {
                // Application is shutting down, dispose the new result and return
                newResult.OriginalBitmap?.Dispose();
                newResult.DebugBitmap?.Dispose();
                return;
            }

            // Invoke is synchronous, so the scan loop waits here until the swap and disposal have
            // finished.
            dispatcher.Invoke(() =>
            {
                var oldResult = OcrResult;
                OcrResult = newResult;

                // The old bitmaps are disposed only after OcrResult points at the new result.
                oldResult?.OriginalBitmap?.Dispose();
                oldResult?.DebugBitmap?.Dispose();
            });
        }

        /// <summary>
        /// Reads the foreground window through the Word integration; when a result is found, a line
        /// naming the transfer method is appended to Log, after a newline if Log already has text,
        /// or as its only text if Log was null.
        /// </summary>
        private TextBoxResult GetWordResult()
        {
            var textBox = WordTextIntegration.GetTextBox(WindowUtility.GetForegroundWindow());

            if (textBox.FoundResult)
            {
                if (textBox.Log == null)
                {
                    textBox.Log = "";
                }
                else
                {
                    textBox.Log += "\n";
                }

                textBox.Log += $"Will transfer text using Microsoft.Office.Interop.Word";
            }

            return textBox;
        }

        private TextBoxResult GetTsfResult()
        {
            // Same Log handling as GetWordResult, but the note names Text Services Framework.
            TextBoxResult textBox = tsfTextReader.GetTextBox();

            if (textBox.FoundResult)
            {
                if (textBox.Log == null)
                {
                    textBox.Log = "";
                }
                else
                {
                    textBox.Log += "\n";
                }

                textBox.Log += $"Will transfer text using Text Services Framework";
            }

            return textBox;
        }

        private void UpdateMsaaValue()
        {
            // Field is state shared by both MSAA methods; whichever set it last decides what the
            // next GetTextBox call reads.
            msaaTextReader.Field = MsaaTextReader.MsaaField.Value;
            MsaaResultValue = msaaTextReader.GetTextBox();
        }

        private void UpdateMsaaName()
        {
            msaaTextReader.Field = MsaaTextReader.MsaaField.Name;
            MsaaResultName = msaaTextReader.GetTextBox();
        }

        public override void Dispose()
        {
            // Clearing IsRunning ends the Run loop at its next check.
            IsRunning = false;
            javaTextBoxReader.Dispose();

            // Stopped only if still running, since StopCommand may already have stopped the
            // reader.
            if (iaccessible2TextReader.IsRunning)
            {
                iaccessible2TextReader.Stop();
            }

            base.Dispose();
        }
    }
}
