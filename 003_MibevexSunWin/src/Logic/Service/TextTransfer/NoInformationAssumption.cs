/*
 * Builds up all text transferred since the last reset and presents it as an assumed text box with
 * the caret at its end.
 */
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class NoInformationAssumption
{
    private string previousText = "";

    public void Reset()
    {
        previousText = "";
    }

    public SunTextBox CreateAssumption()
    {
        return new SunTextBox(previousText, previousText.Length) { };
    }

    public void UpdateAssumption(string textTransfered)
    {
        previousText += textTransfered;
    }
}
