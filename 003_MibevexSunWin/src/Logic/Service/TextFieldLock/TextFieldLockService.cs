using System;
using System.Collections.Generic;
using System.Linq;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.Sun.TextBoxReader.LockedTextField;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

/// <summary>
/// Locks recognitions to one text field: while locked, recognised actions go to that field even
/// when the focus has moved on. The focus is switched to the field for the transfer and given back
/// afterwards; text that cannot reach the field goes to the dictation box.
/// </summary>
public class TextFieldLockService : IDisposable
{
    private readonly ILockedTextFieldFactory lockedTextFieldFactory;
    private readonly IFocusSwitchFallback focusSwitchFallback;
    private readonly ILockNotifier lockNotifier;
    private readonly IDictationBox dictationBox;
    private readonly IPrepareTextForInsertion prepareTextForInsertion;
    private readonly ILogger<TextFieldLockService> logger;
    private readonly object transferLock = new();

    private LockTarget? target;
    private ILockedTextFieldFocusProbe? focusProbe;

    public event EventHandler? LockChanged;

    public TextFieldLockService(
        ILockedTextFieldFactory lockedTextFieldFactory,
        IFocusSwitchFallback focusSwitchFallback,
        ILockNotifier lockNotifier,
        IDictationBox dictationBox,
        IPrepareTextForInsertion prepareTextForInsertion,
        ILogger<TextFieldLockService> logger)
    {
        this.lockedTextFieldFactory = lockedTextFieldFactory;
        this.focusSwitchFallback = focusSwitchFallback;
        this.lockNotifier = lockNotifier;
        this.dictationBox = dictationBox;
        this.prepareTextForInsertion = prepareTextForInsertion;
        this.logger = logger;
    }

    public bool IsLocked => target != null;

    public bool IsSingleLineTarget => target?.IsSingleLine ?? false;

    public IntPtr? TargetTopWindow => target?.TopWindow;

    /// <summary>
    /// Locks to the text field that has the focus now.
    /// </summary>
    public void Lock()
    {
        var newTarget = lockedTextFieldFactory.TryCreate();
        if (newTarget == null)
        {
            logger.LogInformation("No text field has the focus, nothing to lock");
            lockNotifier.Show(LockMessage.NoTextFieldToLock);
            return;
        }

        target = newTarget;
        focusProbe = lockedTextFieldFactory.CreateFocusProbe(newTarget);
        logger.LogInformation("Locked recognitions to a text field in {ProcessName}", newTarget.ProcessName);
        // Without an element that takes the focus only the window can be brought back.
        lockNotifier.Show(newTarget.FocusTarget != null ? LockMessage.Locked : LockMessage.LockedFallback);
        LockChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Release()
    {
        if (!IsLocked)
        {
            return;
        }
        Unlock();
        lockNotifier.Show(LockMessage.Released);
    }

    public void Toggle()
    {
        if (IsLocked)
        {
            Release();
        }
        else
        {
            Lock();
        }
    }

    /// <summary>
    /// Sends the actions to the locked field. Returns false when nothing is locked, or the field
    /// is gone, so the caller transfers to the current focus itself. transfer is used when the
    /// field has the focus already; fallbackTransfer after the focus was switched to it, and it
    /// throws LockedTextFieldTransferException when it fails.
    /// </summary>
    public bool TryTransfer(IReadOnlyList<BaseAction> actions, Action<IReadOnlyList<BaseAction>> transfer,
        Action<IReadOnlyList<BaseAction>> fallbackTransfer)
    {
        lock (transferLock)
        {
            var lockTarget = target;
            var probe = focusProbe;
            if (lockTarget == null || probe == null)
            {
                return false;
            }

            if (!lockTarget.IsAvailable())
            {
                logger.LogInformation("The locked text field is gone, the lock is released");
                Unlock();
                lockNotifier.Show(LockMessage.TextFieldUnavailable);
                return false;
            }

            try
            {
                if (probe.IsFocused())
                {
                    transfer(actions);
                    return true;
                }

                var previousWindow = WindowUtility.GetForegroundWindow();
                var switched = lockTarget.FocusTarget?.TryFocus() ?? WindowUtility.SetForegroundWindow(lockTarget.TopWindow);
                if (switched && probe.IsFocused())
                {
                    try
                    {
                        fallbackTransfer(actions);
                    }
                    finally
                    {
                        if (previousWindow != lockTarget.TopWindow)
                        {
                            WindowUtility.SetForegroundWindow(previousWindow);
                        }
                    }
                    return true;
                }

                if (lockTarget.FocusTarget != null
                    && focusSwitchFallback.TryRun(lockTarget, lockTarget.FocusTarget, () => fallbackTransfer(actions), probe))
                {
                    return true;
                }

                logger.LogInformation("Could not give the locked text field the focus, the text goes to the dictation box");
                WriteToDictationBox(actions);
                lockNotifier.Show(LockMessage.TextFieldUnavailableDictationBox);
                return true;
            }
            catch (LockedTextFieldTransferException ex)
            {
                logger.LogWarning(ex, "The transfer into the locked text field failed, the text goes to the dictation box");
                WriteToDictationBox(actions);
                lockNotifier.Show(LockMessage.MovedToDictationBox);
                return true;
            }
        }
    }

    /// <summary>
    /// Only text can wait in the dictation box; other actions are dropped.
    /// </summary>
    private void WriteToDictationBox(IReadOnlyList<BaseAction> actions)
    {
        foreach (var actionText in actions.OfType<ActionText>())
        {
            if (string.IsNullOrEmpty(actionText.Text))
            {
                continue;
            }
            var text = dictationBox.Text ?? "";
            var caret = Math.Clamp(dictationBox.Caret, 0, text.Length);
            var formattedText = prepareTextForInsertion.Format(actionText.Text, new SunTextBox(text, caret));
            dictationBox.Text = text.Insert(caret, formattedText);
            dictationBox.Caret = caret + formattedText.Length;
        }
    }

    private void Unlock()
    {
        target = null;
        focusProbe = null;
        LockChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        target = null;
        focusProbe = null;
        LockChanged = null;
    }
}
