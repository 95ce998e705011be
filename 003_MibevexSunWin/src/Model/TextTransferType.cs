/*
 * Ways to transfer text: through the clipboard or the keyboard buffer.
 */
namespace Mibevex.SunWin.Model;

public enum TextTransferType
{
  Clipboard,
  KeyboardBuffer
}
