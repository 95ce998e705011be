using System.ComponentModel;

namespace Mibevex.SunWin.Logic.Interface;

public interface IDictationBox : INotifyPropertyChanged
{
  string Text { get; set; }

  /// <summary>
  /// Current caret position, measured on the flattened text (all lines joined). Mirrors
  /// <see cref="System.Windows.Controls.TextBox.CaretIndex"/> so {caret} handling works the
  /// same in the window as in a normal text box.
  /// </summary>
  int Caret { get; set; }
  /// <summary>
  /// Lets callers check whether the box is showing before they hand it text or focus.
  /// </summary>
  bool IsOpen { get; }

  void TakeFocus();
}
