/*
 * Reads an X/Y caret position, and the flag tells whether the read worked.
 */
namespace Mibevex.SunWin.Logic.Interface;
public interface ICaretXYPositionReader
{
  public (bool readSuccesful, int X, int Y) TryRead();
}
