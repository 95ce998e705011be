/*
 * Formats text for a given SunTextBox before it is inserted.
 */
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Interface;
public interface IPrepareTextForInsertion
{
    string Format(string text, SunTextBox forBlock);
}
