/*
 * Picks one of four transfer strategies according to the dictation box behavior and keeps their
 * shared settings in step. The constructor builds each strategy once around the clipboard
 * transfer. Setting TextTransferType then swaps the clipboard or SendKeys transfer into all four
 * strategies, and TakesDictationBoxFocus is copied to all four the same way. Transfer and
 * TryTransfer both run TransferCore, which retries a clipboard failure once through the keyboard
 * buffer and turns any remaining exception into a return value. Transfer shows that exception in a
 * message box, while TryTransfer reports it as false.
 */
using Mibevex.Sun.TextBoxReader;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Windows;
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class TextTransferService : BaseNotifyPropertyChanged, ITextTransferService
{
    private readonly UserFriendlyTransfer userFriendlyTransfer;
    private readonly AlwaysTransfer alwaysTransfer;
    private readonly DictationBoxTransfer dictationBoxTransfer;
    private readonly SafeTransfer safeTransfer;
    private readonly ClipboardTextTransfer clipboardTextTransfer;
    private readonly SendKeysTextTransfer sendKeysTextTransfer;
    private readonly ILogger<TextTransferService> logger;
    private readonly DedicatedApplicationTransfer dedicatedApplicationTransfer;
    /// <summary>
    /// This field backs DictationBoxBehavior, which DoTransfer reads on every call to choose the
    /// strategy.
    /// </summary>
    private DictationBoxBehavior _TransferType;
    private TextTransferType _TextTransferType;

    public DictationBoxBehavior DictationBoxBehavior
    {
        get { return _TransferType; }
        set { SetField(ref _TransferType, value); }
    }

    public TextTransferType TextTransferType
    {
        get { return _TextTransferType; }
        set
        {
            SetField(ref _TextTransferType, value);
            // Only Clipboard maps to the clipboard transfer; every other value, including
            // KeyboardBuffer, selects SendKeys.
            ITextTransfer transfer = TextTransferType switch
            {
                TextTransferType.Clipboard => clipboardTextTransfer,
                _ => sendKeysTextTransfer
            };
            // The swap runs after SetField whatever it reports, so all four strategies are
            // reassigned on every set, even when the value is unchanged.
            userFriendlyTransfer.TextTransfer = transfer;
            alwaysTransfer.TextTransfer = transfer;
            dictationBoxTransfer.TextTransfer = transfer;
            safeTransfer.TextTransfer = transfer;
        }
    }

    public bool TakesDictationBoxFocus
    {
        // Reads from alwaysTransfer alone and relies on the setter having written the same value
        // to all four strategies.
        get { return alwaysTransfer.TakesDictationBoxFocus; }
        set
        {
            userFriendlyTransfer.TakesDictationBoxFocus = value;
            alwaysTransfer.TakesDictationBoxFocus = value;
            dictationBoxTransfer.TakesDictationBoxFocus = value;
            safeTransfer.TakesDictationBoxFocus = value;
        }
    }

    public TextTransferService(ITextBoxReader textBlockReader, IPrepareTextForInsertion prepareTextForInsertion, IDictationBox dictationBox, DedicatedApplicationTransfer dedicatedApplicationTransfer, StoredUserSettings userSettings, ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<TextTransferService>();
        this.dedicatedApplicationTransfer = dedicatedApplicationTransfer;
        // Each strategy first receives clipboardTextTransfer. The TextTransferType assignment at
        // the end of the constructor then replaces it according to the user setting.
        clipboardTextTransfer = new ClipboardTextTransfer(loggerFactory.CreateLogger<ClipboardTextTransfer>());
        sendKeysTextTransfer = new SendKeysTextTransfer(loggerFactory.CreateLogger<SendKeysTextTransfer>());

        userFriendlyTransfer = new UserFriendlyTransfer(
            textBlockReader,
            prepareTextForInsertion,
            dictationBox,
            clipboardTextTransfer,
            dedicatedApplicationTransfer,
            loggerFactory.CreateLogger<UserFriendlyTransfer>());

        alwaysTransfer = new AlwaysTransfer(
            textBlockReader,
            prepareTextForInsertion,
            dictationBox,
            clipboardTextTransfer,
            dedicatedApplicationTransfer,
            loggerFactory.CreateLogger<AlwaysTransfer>());

        dictationBoxTransfer = new DictationBoxTransfer(
            textBlockReader,
            prepareTextForInsertion,
            dictationBox,
            clipboardTextTransfer,
            dedicatedApplicationTransfer,
            loggerFactory.CreateLogger<DictationBoxTransfer>());

        safeTransfer = new SafeTransfer(
            textBlockReader,
            prepareTextForInsertion,
            dictationBox,
            clipboardTextTransfer,
            dedicatedApplicationTransfer,
            loggerFactory.CreateLogger<SafeTransfer>());

        // Assigning through the property rather than the field is what pushes the stored transfer
        // type into all four strategies.
        TextTransferType = userSettings.TextTransferType;
        DictationBoxBehavior = userSettings.DictationBoxBehavior;
    }

    /// <summary>
    /// Transfer actions to the combination of text transfer + character key presses.
    ///
    /// If the transfer fails, Messagebox will be shown and the exception will not be rethrown.
    /// </summary>
    /// <param name="actions"></param>
    public void Transfer(IEnumerable<BaseAction> actions)
    {
        // TransferCore catches every exception and returns it, so this message box is the only
        // place the user hears about a failure.
        var exception = TransferCore(actions);

        if (exception is not null)
        {
            System.Windows.MessageBox.Show(
                "Mibevex SUN failed to send the text/actions \r\n\r\n" + exception.Message,
                "Mibevex SUN transfer failed",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Transfer actions to the combination of text transfer + character key presses.
    /// </summary>
    /// <param name="actions"></param>
    /// <returns>True when sucessful, false otherwise.</returns>
    public bool TryTransfer(IEnumerable<BaseAction> actions)
    {
        // A null result from TransferCore means success; the exception itself is dropped here, but
        // TransferCore has already logged it.
        return TransferCore(actions) is null;
    }

    /// <summary>
    /// Transfer actions to the combination of text transfer + character key presses.
    /// </summary>
    /// <param name="actions"></param>
    /// <returns>Null if successful, otherwise the exception.</returns>
    private Exception? TransferCore(IEnumerable<BaseAction> actions)
    {
        try
        {
            try
            {
                DoTransfer(actions);
            }
            catch (ClipboardTextTransferException ex)
            {
                // On a clipboard failure the whole action list is sent again, this time through
                // the keyboard buffer.
                logger.LogWarning(ex, "Failed to transfer actions using clipboard, will use keyboardbuffer as fallback");
                // Switching through the property rewires all four strategies to SendKeys for the
                // retry.
                TextTransferType = TextTransferType.KeyboardBuffer;
                try
                {
                    DoTransfer(actions);
                }
                finally
                {
                    // The finally sets the type back to Clipboard whether or not the retry
                    // succeeds, so the fallback lasts for one call only. An exception from the
                    // retry still reaches the outer catch.
                    TextTransferType = TextTransferType.Clipboard;
                }
            }
            return null;
        }
        catch (Exception ex)
        {
            // Catches non-clipboard failures from the first attempt and any failure from the
            // retry, and logs the action list with them.
            logger.LogError(ex, "Failed to execute actions: {@actions}", actions);
            return ex;
        }
    }

    private void DoTransfer(IEnumerable<BaseAction> actions)
    {
        // For example, NeverShow runs alwaysTransfer and AlwaysShow runs dictationBoxTransfer. An
        // undefined value throws NotSupportedException, which TransferCore returns as the error.
        switch (DictationBoxBehavior)
        {
            case DictationBoxBehavior.NeverShow:
                alwaysTransfer.Transfer(actions);
                break;
            case DictationBoxBehavior.UserFriendly:
                userFriendlyTransfer.Transfer(actions);
                break;
            case DictationBoxBehavior.SafeTextFormat:
                safeTransfer.Transfer(actions);
                break;
            case DictationBoxBehavior.AlwaysShow:
                dictationBoxTransfer.Transfer(actions);
                break;
            default:
                throw new NotSupportedException($"Not supported transfer type: {DictationBoxBehavior}");
        };
    }
}
