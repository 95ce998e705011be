using System.Text;
using Mibevex.Sun.TextBoxReader.Ocr;
using Mibevex.SunWin.Logic.Interface;

namespace Mibevex.SunWin.Logic.Service;

/// <summary>
/// Reads the caret of the foreground window in physical screen pixels and reports the point just
/// below it, where the dictation box's top left corner goes.
/// </summary>
public class CaretXYPositionReader : ICaretXYPositionReader
{
    public (bool readSuccesful, int X, int Y) TryRead()
    {
        try
        {
            var foregroundWindow = WindowUtility.GetForegroundWindow();
            WindowUtility.GetWindowThreadProcessId(foregroundWindow, out uint processId);
            var caret = ScreenSpaceCaretFinder.GetCaretPosition(foregroundWindow, (int)processId, new StringBuilder());
            if (caret == null)
            {
                return (false, 0, 0);
            }
            return (true, (int)caret.ScreenSpace.X, (int)(caret.ScreenSpace.Y + caret.ScreenSpace.Height));
        }
        catch (Exception)
        {
            return (false, 0, 0);
        }
    }
}
