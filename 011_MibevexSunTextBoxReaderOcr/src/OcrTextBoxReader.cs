/*
 * Reads the text and caret index of the focused UI Automation element by capturing it from the
 * screen and running OCR. GetDebugTextBox finds the caret rectangle in screen pixels and captures
 * a strip of the element one caret tall. A copy of that strip goes to the background cleaner,
 * Tesseract, the symbol parser, optional overlap removal and the caret finder, and then receives
 * debug overlays. Every failure, including thrown exceptions, ends in a result that carries only
 * the log. GetTextBox runs the same path with drawing turned off and throws the bitmaps away, and
 * the one Tesseract engine per reader is released in Dispose.
 */
using Mibevex.Sun.TextBoxReader.Core;
using Mibevex.Sun.TextBoxReader.Ocr.Models;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using Tesseract;
using Tesseract.Drawing;
using Rect = System.Windows.Rect;

namespace Mibevex.Sun.TextBoxReader.Ocr;

public class OcrTextBoxReader : ITextBoxReader, IDisposable
{
    /// <summary>
    /// Created once in the constructor and reused for every read; it is released only through
    /// Dispose.
    /// </summary>
    private TesseractEngine engine;

    // default debug options
    OcrConfiguration noDebugconfiguration = new OcrConfiguration
    {
        DrawCaret = false,
        DrawIgnoredSymbols = false,
        DrawSymbols = false,
        DrawWhiteSpaces = false
    };

    /// <summary>
    /// Loads the "dan" language data from the relative folder tesseract_data, so the folder is
    /// looked up from the process's working directory.
    /// </summary>
    public OcrTextBoxReader()
    {
        this.engine = new TesseractEngine(
            "./tesseract_data",
            "dan",
            EngineMode.Default);
    }


    /// <summary>
    /// On success the caller owns DebugBitmap and OriginalBitmap and must dispose them. On every
    /// early return or exception no bitmap is handed out and only Log is set.
    /// </summary>
    public OcrTextBoxResult GetDebugTextBox(OcrConfiguration ocrConfiguration)
    {
        var stopWatch = Stopwatch.StartNew();
        var logBuilder = new StringBuilder();
        Bitmap? originalBmp = null;
        Bitmap? bmp = null;
        try
        {
            var focusedElement = AutomationElement.FocusedElement;

            if (focusedElement == null)
            {
                logBuilder.AppendLine($"[{stopWatch}] Failed to find a focused element using AutomationElement.FocusedElement");
                return new OcrTextBoxResult
                {
                    TextBoxResult = new TextBoxResult
                    {
                        Log = logBuilder.ToString()
                    }
                };
            }

            var processId = focusedElement.Current.ProcessId;
            // GetProcessById throws if the process has already exited; the catch below turns that
            // into a result that carries only the log.
            var processName = Process.GetProcessById(focusedElement.Current.ProcessId).ProcessName;

            logBuilder.AppendLine($"[{stopWatch}] Found a focused element in procss '{processName} ({processId})'");

            var handle = new System.IntPtr(focusedElement.Current.NativeWindowHandle);

            // The element's own native window handle, not the foreground window, drives the caret
            // lookup.
            var caretPixelPosition = ScreenSpaceCaretFinder.GetCaretPosition(handle, focusedElement.Current.ProcessId, logBuilder);

            if (caretPixelPosition == null)
            {
                return new OcrTextBoxResult
                {
                    TextBoxResult = new TextBoxResult
                    {
                        Log = logBuilder.ToString()
                    }
                };
            }

            var focusedElementBoundingRect = (Rect)focusedElement.GetCurrentPropertyValue(AutomationElement.BoundingRectangleProperty);

            // Contains(Rect) needs the whole caret rectangle inside the element, so a caret lying
            // partly outside the element's bounds also aborts.
            if (!focusedElementBoundingRect.Contains(caretPixelPosition.ScreenSpace))
            {
                logBuilder.AppendLine($"[{stopWatch}] The focused element does not contain the caret. " +
                    $"FocusedElementBoundingRect: {JsonConvert.SerializeObject(focusedElementBoundingRect)}, " +
                    $"caretPixelPosition: {JsonConvert.SerializeObject(caretPixelPosition.ScreenSpace)}");

                return new OcrTextBoxResult
                {
                    TextBoxResult = new TextBoxResult
                    {
                        Log = logBuilder.ToString()
                    }
                };
            }

            logBuilder.AppendLine($"[{stopWatch}] Focused element rect: {JsonConvert.SerializeObject(focusedElementBoundingRect)}");

            // The capture spans the element's full width but only the caret's vertical band, so
            // OCR sees the single line that holds the caret. Example: an element at X 100 with
            // width 400 and a caret at Y 250 with height 18 give a 400×18 capture starting at
            // (100, 250).
            var screenShotRect = new Rect
            {
                X = focusedElementBoundingRect.Left,
                Y = caretPixelPosition.ScreenSpace.Top,
                Width = focusedElementBoundingRect.Width,
                Height = caretPixelPosition.ScreenSpace.Height,
            };

            logBuilder.AppendLine($"[{stopWatch}] Screenshot rect: {JsonConvert.SerializeObject(screenShotRect)}");

            // Moves the caret into screenshot coordinates: an element at X 100 and a caret at X
            // 180 give X 80. Y is 0 because the capture starts at the caret's top.
            var caretRelativeToScreenshot = new Rect
            {
                X = caretPixelPosition.ScreenSpace.Left - focusedElementBoundingRect.Left,
                Y = 0,
                Width = caretPixelPosition.ScreenSpace.Width,
                Height = caretPixelPosition.ScreenSpace.Height,
            };

            logBuilder.AppendLine($"[{stopWatch}] CaretPixelPositionInScreenshot: {JsonConvert.SerializeObject(caretRelativeToScreenshot)}");

            originalBmp = TakeScreenshot(screenShotRect);

            // bmp is the copy passed to cleaning, OCR and debug painting; originalBmp goes to none
            // of them and is returned as captured.
            bmp = originalBmp.Clone(new Rectangle(0, 0, originalBmp.Width, originalBmp.Height), originalBmp.PixelFormat);

            var cleanerResult = BmpCleaner.CleanBmp(bmp, caretRelativeToScreenshot, ocrConfiguration, logBuilder);

            logBuilder.AppendLine($"[{stopWatch}] Process screen shot...");

            // SingleLine suits the one-caret-high strip. The page is disposed when the try block
            // exits, after parsing has finished with it.
            using var ocrPage = this.engine.Process(bmp, PageSegMode.SingleLine);

            var parsedSymbols = OcrParser.CreateSymbolsList(ocrPage, bmp, caretRelativeToScreenshot, cleanerResult,  logBuilder, ocrConfiguration);

            logBuilder.AppendLine($"[{stopWatch}] Ocr Symbols: {JsonConvert.SerializeObject(parsedSymbols, Formatting.Indented)}");

            if (ocrConfiguration.RemoveOcrSymbolOverlaps)
            {
                parsedSymbols = RemoveOverlaps.Clean(parsedSymbols, logBuilder);
                logBuilder.AppendLine($"[{stopWatch}] Removed overlaps from symbols: {JsonConvert.SerializeObject(parsedSymbols, Formatting.Indented)}");
            }
            else
            {
                logBuilder.AppendLine($"[{stopWatch}] Did not removed overlaps from symbols - turned off");
            }

            var caretResult = OcrCaretFinder.FindCaret(caretRelativeToScreenshot, parsedSymbols.Symbols);
            logBuilder.AppendLine($"[{stopWatch}] CaretResult: {JsonConvert.SerializeObject(caretResult)}");

            // Painting comes after OCR and caret finding, so the overlays cannot change what was
            // read.
            BmpDebugPainter.DrawSymbolsAndCaret(
                bmp,
                parsedSymbols,
                caretRect: caretRelativeToScreenshot,
                ocrConfiguration: ocrConfiguration);

            return new OcrTextBoxResult
            {
                TextBoxResult = new TextBoxResult
                {
                    Caret = caretResult.caretIndex,
                    FoundResult = true,
                    Text = caretResult.ocrText,
                    Log = logBuilder.ToString(),
                    NativeWindowHandle = handle,
                    ProcessId = processId,
                    ProcessName = processName,
                },
                DebugBitmap = bmp,
                OriginalBitmap = originalBmp
            };
        }
        catch (Exception ex)
        {
            // These bitmaps are not returned, so they are released here; either may still be null
            // if the failure came before the capture.
            bmp?.Dispose();
            originalBmp?.Dispose();
            logBuilder.AppendLine($"[{stopWatch}] An error occoured:");
            logBuilder.AppendLine(ex.ToString());
            return new OcrTextBoxResult
            {
                TextBoxResult = new TextBoxResult
                {
                    Log = logBuilder.ToString()
                }
            };
        }
    }

    public TextBoxResult GetTextBox()
    {
        // The bitmaps are disposed at once because only the TextBoxResult leaves this method.
        var result = GetDebugTextBox(noDebugconfiguration);
        result.DebugBitmap?.Dispose();
        result.OriginalBitmap?.Dispose();
        return result.TextBoxResult;
    }


    /// <summary>
    /// Takes a screen shot of the screen coordinates, physical pixes
    /// </summary>
    private static Bitmap TakeScreenshot(Rect screenShotRect)
    {
        // Coordinates are truncated to whole pixels. A width or height below 1 makes the Bitmap
        // constructor throw, and GetDebugTextBox catches that.
        var bitmap = new Bitmap(width: (int)screenShotRect.Width, height: (int)screenShotRect.Height);

        using (var g = Graphics.FromImage(bitmap))
        {
            g.CopyFromScreen(
                sourceX: (int)screenShotRect.X,
                sourceY: (int)screenShotRect.Y,
                destinationX: 0, destinationY: 0,
                blockRegionSize: new System.Drawing.Size(width: (int)screenShotRect.Width, height: (int)screenShotRect.Height));
        }

        return bitmap;
    }


    /// <summary>
    /// The IsDisposed check is repeated inside the lock so that two concurrent calls dispose the
    /// engine only once.
    /// </summary>
    public void Dispose()
    {
        if (!this.engine.IsDisposed)
        {
            // Tesseract is not thread safe
            lock (this.engine)
            {
                if (!this.engine.IsDisposed)
                {
                    this.engine.Dispose();
                }
            }
        }
    }
}
