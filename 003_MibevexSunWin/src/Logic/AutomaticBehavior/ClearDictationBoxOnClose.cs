using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using System;
using System.Windows;

namespace Mibevex.SunWin.Logic.AutomaticBehavior;

/// <summary>
/// Removes the string and resets the cursor on the dictation box when the window closes
/// </summary>
public class ClearDictationBoxOnClose
{
    private readonly IDictationBox dictationBox;
    private readonly IDictationBoxWindow dictationBoxWindow;

    public ClearDictationBoxOnClose(IDictationBox dictationBox, IDictationBoxWindow dictationBoxWindow)
    {
        this.dictationBox = dictationBox;
        this.dictationBoxWindow = dictationBoxWindow;

        // Subscribed for the lifetime of this object; nothing unsubscribes.
        dictationBoxWindow.Closed += DictationBox_Closed;
    }

    private void DictationBox_Closed(object? sender, EventArgs e)
    {
        // The caret is reset before the text is emptied, so it never points past the end of the
        // new empty string.
        this.dictationBox.Caret = 0;
        this.dictationBox.Text = "";
    }
}
