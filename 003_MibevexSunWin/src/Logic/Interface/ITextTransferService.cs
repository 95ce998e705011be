/*
 * Passes speech command actions on. TryTransfer returns a success flag, and two settings choose
 * the dictation box behaviour and the transfer type.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Model;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mibevex.SunWin.Logic.Interface;

public interface ITextTransferService : INotifyPropertyChanged
{
  void Transfer(IEnumerable<BaseAction> actions);
  bool TryTransfer(IEnumerable<BaseAction> actions);
  DictationBoxBehavior DictationBoxBehavior { get; set; }
  TextTransferType TextTransferType { get; set; }
}
