/*
 * Holds a caret's Win32 thread info, its rectangle on the screen and the thread id it was read
 * from.
 */
using System.Windows;

namespace Mibevex.Sun.TextBoxReader.Ocr;

internal class CaretPixelPosition
{
    public required GUITHREADINFO GuiThreadInfo { get; set; }
    public required Rect ScreenSpace { get; set; }
    public required uint ThreadId { get; set; }
}
