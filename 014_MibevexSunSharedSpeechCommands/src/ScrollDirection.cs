/*
 * Axis along which ActionMouseScroll scrolls its clicks.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public enum ScrollDirection
{
    Vertical,
    Horizontal,
}
