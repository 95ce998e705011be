using Mibevex.SunWin.Logic.Interface;
using Mibevex.Sun.Shared.SpeechCommands;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using WindowsInput;
using WindowsInput.Native;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

/// <summary>
/// Types text through SendKeys and sends line breaks as real Enter presses, since SendKeys would
/// treat them differently.
/// </summary>
public class SendKeysTextTransfer : ITextTransfer
{
    private readonly ILogger<SendKeysTextTransfer> logger;
    protected readonly InputSimulator inputSimulator = new InputSimulator();

    public SendKeysTextTransfer(ILogger<SendKeysTextTransfer> logger)
    {
        this.logger = logger;
    }

    public void Transfer(string text)
    {
        var actions = ConvertNewlinesToKeyEnterPresses(text);
        foreach (var action in actions)
        {
            if (action is ActionText actionText)
            {
                string escapedAndConvertedText = EscapeForSendKeys(actionText.Text);
                logger.LogInformation("Sends text to SendKeys.SendWait: '" + escapedAndConvertedText + "'");
                System.Windows.Forms.SendKeys.SendWait(escapedAndConvertedText);
            }
            else if (action is ActionKeypress actionKeypress)
            {
                logger.LogInformation("Executes keyboard keypress: '{@key}'", actionKeypress.Key);
                inputSimulator.Keyboard.KeyPress(actionKeypress.Key);
            }
        }
    }

    /// <summary>
    /// Wraps SendKeys control characters in braces so they are typed literally. '#' and '@' are
    /// dropped entirely.
    /// </summary>
    private static string EscapeForSendKeys(string text)
    {
        var escapedString = new StringBuilder(text.Length);

        foreach (char currentChar in text)
        {
            switch (currentChar)
            {
                // Hashtag does not work
                case '#':
                    continue;
                // At symbol shows Microsoft Exchange contact search (mseachnames://call/?item=)
                case '@':
                    continue;
                // Problematic characters for Windows Forms
                case '%': // Used to send ALT key strokes
                case '(': // Used for grouping
                case ')': // Used for grouping
                case '+': // Used to send SHIFT key strokes
                case '[': // Square brackets have no meaning for SendKeys, but square bracket needs to be wrapped in curly brackets
                case ']': // Square brackets have no meaning for SendKeys, but square bracket needs to be wrapped in curly brackets
                case '^': // Used to send CTRL key strokes
                case '{': // Used to specific special characters following {
                case '}': // Used to specific special characters following {
                case '~': // Used to specific ENTER following ~
                    // Produces "{+}" for '+', for example, which SendKeys types as a plain plus
                    // sign.
                    escapedString.Append('{').Append(currentChar).Append('}');
                    continue;
            }
            escapedString.Append(currentChar);
        }

        return escapedString.ToString();
    }

    private List<BaseAction> ConvertNewlinesToKeyEnterPresses(string text)
    {
        var result = new List<BaseAction>();
        // With no line break present, the text is sent as one action without splitting.
        if (text.Contains("\n") is false && text.Contains("\r\n") is false && text.Contains("\r") is false && text.Contains("\n\r") is false)
        {
            result.Add(new ActionText() { Text = text });
            return result;
        }

        // "\r\n" is listed before "\n" and "\r", so a Windows line break yields one Enter, not
        // two. Empty segments are kept, so "a\n\nb" gives a, Enter, "", Enter, b.
        var texts = text.Split(new[] { "\r\n", "\n", "\r", "\n\r" }, StringSplitOptions.None);

        bool isFirst = true;
        foreach (string s in texts)
        {
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                result.Add(new ActionKeypress { Key = VirtualKeyCode.RETURN });
            }
            result.Add(new ActionText() { Text = s });
        }

        logger.LogInformation("Converted the raw text into a list of actions to better support newlines. Prev: '{prevText}', After actions: {actions}", text, result);

        return result;
    }
}
