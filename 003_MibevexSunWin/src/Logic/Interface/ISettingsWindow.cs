/*
 * A settings window that can be opened and must be disposed.
 */
using System;

namespace Mibevex.SunWin.Logic.Interface;

public interface ISettingsWindow : IDisposable
{

  void Open();

}
