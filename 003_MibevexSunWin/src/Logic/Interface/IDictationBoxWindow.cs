/*
 * A window that opens, closes, takes focus, reports IsOpen and raises Closed.
 */
using System;

namespace Mibevex.SunWin.Logic.Interface;

public interface IDictationBoxWindow : IDisposable
{
  void Open();
  void Close();
  event EventHandler? Closed;
  bool IsOpen { get; }

  void TakeFocus();
}
