/*
 * Says which hotkey list is meant: dictation or text field lock.
 */
namespace Mibevex.SunWin.Logic.Service;

public enum HotkeyListKind
{
  Dictation,
  TextFieldLock,
}
