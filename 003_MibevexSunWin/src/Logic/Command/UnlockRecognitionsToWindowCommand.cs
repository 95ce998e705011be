/*
 * Calls Release on the TextFieldLockService it was given, ignoring its parameter.
 * TransferTextCommand checks IsLocked on its own reference to choose between the locked path and
 * the ordinary one.
 */
using Mibevex.SunWin.Logic.Service.TextFieldLock;

namespace Mibevex.SunWin.Logic.Command
{
    public class UnlockRecognitionsToWindowCommand : BaseCommand
    {
        private TextFieldLockService textFieldLock;

        public UnlockRecognitionsToWindowCommand(TextFieldLockService textFieldLock)
        {
            this.textFieldLock = textFieldLock;
        }

        public override void Execute(object parameter)
        {
            textFieldLock.Release();
        }
    }
}
