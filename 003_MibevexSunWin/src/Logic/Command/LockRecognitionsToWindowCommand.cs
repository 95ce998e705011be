/*
 * Forwards each execution to Lock on the TextFieldLockService given at construction. It ignores
 * the command parameter and does not override CanExecute.
 */
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.Service.TextFieldLock;

namespace Mibevex.SunWin.Logic.Command
{
    public class LockRecognitionsToWindowCommand : BaseCommand
    {
        TextFieldLockService textFieldLock;

        public LockRecognitionsToWindowCommand(TextFieldLockService textFieldLock)
        {
            this.textFieldLock = textFieldLock;
        }

        public override void Execute(object parameter)
        {
            textFieldLock.Lock();
        }
    }
}
