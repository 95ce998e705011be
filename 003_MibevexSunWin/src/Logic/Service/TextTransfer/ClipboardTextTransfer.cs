using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Windows.Forms;
using WindowsInput;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Service.TextTransfer
{
    /// <summary>
    /// Delivers text by putting it on the clipboard and simulating Ctrl+V. It replaces the previous
    /// clipboard content and does not restore it.
    /// </summary>
    public class ClipboardTextTransfer : ITextTransfer
    {
        private ILogger<ClipboardTextTransfer> logger;

        private const int MaxRetryCount = 5; // Maximum retry attempts
        private readonly TimeSpan retryDelay; // Delay between retries
        protected readonly InputSimulator inputSimulator;

        public ClipboardTextTransfer(ILogger<ClipboardTextTransfer> logger)
        {
            this.logger = logger;
            retryDelay = TimeSpan.FromMilliseconds(200);
            inputSimulator = new InputSimulator();
        }

        // The clipboard puts a single line pair instead of a single newline.
        // Use this problem as an opportunity to fix any non-canonical newline types.
        private string FixNewLines(string text)
        {
            // The list needs no "\n\r" check, since that pair already contains "\n". It is kept
            // alongside the others for symmetry.
            if (!(text.Contains("\n") || text.Contains("\r\n") 
                || text.Contains("\r") || text.Contains("\n\r")))
            {
                return text;
            }
        
            // Split to get the correct line breaks
            var lines = text.Split(
              ["\r\n", "\n", "\r", "\n\r"],
              StringSplitOptions.None);
        
            // Make into a canonical string
            text = String.Join("\r\n", lines);
            return text;
        }

        public void Transfer(string text)
        {
            logger.LogInformation("Clipboard transfer - Obtains lock");

            ClipboardTextTransferException? clipboardTextTransferException = null;
            // Place the text in the clipboard and send a CTRL + V
            lock (lockObject)
            {
                logger.LogInformation("Clipboard transfer - Starts STA thread");
                
                // The clipboard calls require an STA thread. The caller blocks until that thread
                // finishes, so the transfer is synchronous.
                RunInStaThread(() =>
                {
                    logger.LogInformation("Sets text in Clipboard and sends CTRL+V, length: {@length}", text?.Length ?? 0);
                    // FixNewLines calls Contains on the text, so a null text throws here, before
                    // the empty check is reached.
                    text = FixNewLines(text);
                    if (string.IsNullOrEmpty(text))
                    {
                        logger.LogWarning("Text is empty/not set, will not send anything to Clipboard");
                        return;
                    }

                    var retryCount = 0;
                    while (true)
                    {
                        try
                        {
                            // Place the text into the clipboard
                            logger.LogInformation("Clears clipboard");

                            System.Windows.Forms.Clipboard.Clear();

                            logger.LogInformation("Sets text - 1");
                            System.Windows.Forms.Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text), false);
                            
                            logger.LogInformation("Sets text - 2");
                            System.Windows.Forms.Clipboard.SetText(text, TextDataFormat.UnicodeText);
                            
                            logger.LogInformation("Sets text - 3");
                            // The final call copies the text, so it stays on the clipboard after
                            // this thread exits.
                            System.Windows.Forms.Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text), true);

                            // Simulate pressing CTRL + V
                            logger.LogInformation("Simulates CTRL + V shortcut");
                            
                            // Modifier needs to happen before the key for the `TextBox` notepad to catch the event
                            inputSimulator.Keyboard.KeyDown(VirtualKeyCode.CONTROL);
                            // The pauses space out the key events so that the receiving
                            // application sees Control held down while V is pressed.
                            inputSimulator.Keyboard.Sleep(75);

                            // Key needs to happen after the modifier for the `TextBox` notepad to catch the event
                            inputSimulator.Keyboard.KeyDown(VirtualKeyCode.VK_V);
                            inputSimulator.Keyboard.Sleep(75);

                            // Releasing the key needs to happen before the modifier is released for the `TextBox` notepad to catch the event
                            inputSimulator.Keyboard.KeyUp(VirtualKeyCode.VK_V);

                            // Modifier needs to happen after the key for the `TextBox` notepad to catch the event
                            inputSimulator.Keyboard.Sleep(75);
                            inputSimulator.Keyboard.KeyUp(VirtualKeyCode.CONTROL);
                            inputSimulator.Keyboard.Sleep(10);
                            logger.LogInformation("Successfully sent the CTRL + V shortcut");
                        }
                        catch (Exception e)
                        {
                            // A failure anywhere in the attempt, including during the key
                            // simulation, repeats the whole sequence. In the worst case that is 6
                            // attempts, with 200 ms between them.
                            retryCount++;
                            if (retryCount <= MaxRetryCount)
                            {
                                logger.LogInformation($"Failed to set and send clipboard, will retry {retryCount} / {MaxRetryCount}");

                                Thread.Sleep(retryDelay);
                                continue;
                            }
                            // This is the input mechanism, so a failure must be reported
                            logger.LogInformation("Failed to set and send clipboard, will crash to report the issue");
                            // The exception is only recorded here and thrown on the calling
                            // thread. If it were thrown on the STA thread, the caller would never
                            // receive it.
                            clipboardTextTransferException = new ClipboardTextTransferException(e);
                        }
                        break;
                    }
                });
            }

            logger.LogInformation("Clipboard transfer - Lock released");

            if (clipboardTextTransferException != null)
            {
                throw clipboardTextTransferException;
            }
        }

        // https://stackoverflow.com/questions/11837484/wpf-clipboard-issues-only-if-ide-is-vs2012/17485916#17485916 
        // https://www.howtogeek.com/how-to-fix-the-copy-and-paste-is-not-working-in-windows-command-prompt/
        // https://www.cyberforum.ru/csharp-beginners/thread2158032.html 
        private void RunInStaThread(Action action)
        {
            var thread = new Thread(() =>
            {
                action();
                return;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        private static readonly object lockObject = new object(); 
    }

    [Serializable]
    public class ClipboardTextTransferException : Exception
    {
        public ClipboardTextTransferException() { }
        public ClipboardTextTransferException(string message) : base(message) { }
        public ClipboardTextTransferException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The message is left empty, so the inner exception carries the details.
        /// </summary>
        public ClipboardTextTransferException(Exception innerException) : base("", innerException) {   }
    }
}
