/*
 * Sends the dictation box's text onward and closes the dictation box window. When no
 * TextFieldLockService is given, or it reports no lock, the text goes through an ordinary
 * Transfer. Otherwise the locked-field path runs off the UI thread, and if TryTransfer on the lock
 * returns false, the code falls back to the ordinary Transfer of the same actions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextFieldLock;
using Mibevex.SunWin.Logic.ViewModel;
using Mibevex.SunWin.Model;
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.Command
{
    public class TransferTextCommand : BaseCommand
    {
        private readonly ITextTransferService textTransferService;
        private readonly IDictationBoxWindow dictationBoxWindow;
        private readonly IDictationBox dictationBox;
        private readonly TextFieldLockService textFieldLock;

        /// <summary>
        /// The lock service is optional. With null, every transfer takes the ordinary path.
        /// </summary>
        public TransferTextCommand(ITextTransferService textTransferFasade, IDictationBoxWindow dictationBoxWindow, IDictationBox dictationBox, TextFieldLockService textFieldLock = null)
        {
            this.textFieldLock = textFieldLock;
            textTransferService = textTransferFasade;
            this.dictationBoxWindow = dictationBoxWindow;
            this.dictationBox = dictationBox;
            // A change to any dictation box property re-queries CanExecute, which depends on its
            // Text.
            this.dictationBox.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
        }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(dictationBox.Text);
        }

        public override void Execute(object parameter)
        {
            // The text is captured before the window is closed. The window is closed even when the
            // text turns out to be empty.
            var text = dictationBox.Text;

            dictationBoxWindow.Close();

            // Covers direct calls made while CanExecute would be false: nothing is transferred.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var actions = new List<BaseAction> { new ActionText { Text = text } };

            // A null service, or one that is not locked, takes the direct path.
            if (!(textFieldLock?.IsLocked ?? false))
            {
                textTransferService.Transfer(actions);
                return;
            }

            // With no Application, this counts as off the UI thread and the transfer runs inline.
            // On the UI thread it is moved to the thread pool without being awaited.
            var isDispatcherThread = Application.Current?.Dispatcher.CheckAccess() ?? false;
            if (isDispatcherThread)
            {
                Task.Run(() => TransferToLockedTextField(textFieldLock, actions));
                return;
            }

            TransferToLockedTextField(textFieldLock, actions);
        }

        /// <summary>
        /// Passes the lock service two delegates. The first transfers one action with Transfer. The
        /// second uses TryTransfer and throws LockedTextFieldTransferException when that returns
        /// false. If the service's TryTransfer returns false, all actions are sent again through an
        /// ordinary Transfer.
        /// </summary>
        private void TransferToLockedTextField(TextFieldLockService textFieldLock, List<BaseAction> actions)
        {
            var transferred = textFieldLock.TryTransfer(
                actions,
                action => textTransferService.Transfer(action),
                action =>
                {
                    if (!textTransferService.TryTransfer(action))
                    {
                        throw new LockedTextFieldTransferException();
                    }
                });

            if (!transferred)
            {
                textTransferService.Transfer(actions);
            }
        }
    }
}
