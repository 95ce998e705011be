/*
 * Per-button mouse operations (click, down, up, double-click) for the left, right, middle and X
 * buttons, stored in ActionMousepress.Mouse.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

/// <summary>
/// System.Windows.Input.MouseButtonState
/// </summary>
public enum MousepressTypes
{
    LeftClick,
    LeftDown,
    LeftUp,
    LeftDoubleClick,
    RightClick,
    RightDown,
    RightUp,
    RightDoubleClick,
    MiddleClick,
    MiddleDown,
    MiddleUp,
    MiddleDoubleClick,
    XClick,
    XDown,
    XUp,
    XDoubleClick
}
