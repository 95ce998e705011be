/*
 * Tries a fallback focus switch for a locked target and its UI Automation element, runs the
 * transfer action and returns whether it succeeded.
 */
using System;
using Mibevex.Sun.TextBoxReader.LockedTextField;
using Mibevex.Sun.TextBoxReader.UiAutomation;

namespace Mibevex.SunWin.Logic.Service.TextFieldLock;

public interface IFocusSwitchFallback
{
  bool TryRun(LockTarget target, UiaFocusTarget element, Action transfer,
      ILockedTextFieldFocusProbe? probe = null);
}
