/*
 * Defines a single operation that transfers a text string.
 */
namespace Mibevex.SunWin.Logic.Interface;
public interface ITextTransfer
{
  void Transfer(string text);
}
