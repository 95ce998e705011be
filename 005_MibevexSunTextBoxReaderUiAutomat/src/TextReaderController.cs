using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Mibevex.Sun.TextBoxReader.IAccessible2;
using Mibevex.Sun.TextBoxReader.MSAA;
using Mibevex.Sun.TextBoxReader.Tsf;
using Mibevex.Sun.TextBoxReader.UiAutomation;
using Mibevex.Sun.TextBoxReader.WindowsMessages;
using Mibevex.Sun.TextBoxReader.Word;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.TextBoxReader;

/// <summary>
/// The client's text-box reader: asks the readers in turn, from the most exact to the least, and
/// returns the first reading with both text and caret. When none has a caret, the first reading
/// with text wins; when none found anything, the result carries every reader's log.
/// </summary>
public sealed class TextReaderController : ITextBoxReader, IDisposable
{
    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    private readonly ILogger<TextReaderController> logger;
    private readonly IAccessible2TextReader iaccessible2TextReader;
    private readonly List<(string name, Func<TextBoxResult> read)> readers;

    public TextReaderController(IAccessible2ProxyFiles files, ILogger<TextReaderController> logger, TsfTextReader? tsfTextReader = null)
    {
        this.logger = logger;
        iaccessible2TextReader = new IAccessible2TextReader(files.Proxy32File, files.Proxy64File);
        try
        {
            iaccessible2TextReader.Start();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not register the IAccessible2 proxies");
        }

        var uiAutomationTextReader = new UIAutomationTextReader();
        var valuePatternWmEmTextReader = new ValuePatternWmEmTextReader();
        var windowsMessagesTextReader = new WindowsMessagesTextReader();
        var msaaTextReader = new MsaaTextReader { Field = MsaaTextReader.MsaaField.Value };

        readers = new List<(string, Func<TextBoxResult>)>
        {
            ("Word", () => WordTextIntegration.GetTextBox(GetForegroundWindow()))
        };
        if (tsfTextReader != null)
        {
            readers.Add(("Text Services Framework", tsfTextReader.GetTextBox));
        }
        readers.Add(("UI Automation", uiAutomationTextReader.GetTextBox));
        readers.Add(("IAccessible2", iaccessible2TextReader.GetTextBox));
        readers.Add(("Value pattern and EM_GETSEL", valuePatternWmEmTextReader.GetTextBox));
        readers.Add(("Window messages", windowsMessagesTextReader.GetTextBox));
        readers.Add(("MSAA", msaaTextReader.GetTextBox));
    }

    public TextBoxResult GetTextBox()
    {
        TextBoxResult? textOnly = null;
        var log = new StringBuilder();
        foreach (var (name, read) in readers)
        {
            TextBoxResult result;
            try
            {
                result = read();
            }
            catch (Exception ex)
            {
                result = new TextBoxResult { FoundResult = false, Log = ex.Message };
            }

            log.AppendLine($"{name}: {(result.FoundResult ? "found" : "not found")}. {result.Log}");
            if (result.FoundResult && result.Text != null && result.Caret != null)
            {
                logger.LogDebug("Text box read by {Reader}", name);
                result.Log = log.ToString();
                return result;
            }
            if (result.FoundResult && result.Text != null && textOnly == null)
            {
                textOnly = result;
            }
        }

        if (textOnly != null)
        {
            textOnly.Log = log.ToString();
            return textOnly;
        }
        return new TextBoxResult { FoundResult = false, Log = log.ToString() };
    }

    public void Dispose()
    {
        iaccessible2TextReader.Stop();
    }
}
