/*
 * Shows a lock-related message to the user.
 */
namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

public interface ILockNotifier
{
  void Show(LockMessage message);
}
