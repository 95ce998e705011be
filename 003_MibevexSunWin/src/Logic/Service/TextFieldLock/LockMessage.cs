/*
 * The messages the text field lock feature can show.
 */
namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

public enum LockMessage
{
  Locked,
  LockedFallback,
  Released,
  TextFieldUnavailable,
  TextFieldUnavailableDictationBox,
  NotAvailableWhileLocked,
  MovedToDictationBox,
  NoTextFieldToLock,
}
