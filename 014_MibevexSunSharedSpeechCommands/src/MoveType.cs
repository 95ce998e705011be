/*
 * Whether ActionMouseMove coordinates are an absolute position or a relative offset.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public enum MoveType
{
    Absolute,
    Relative,
}
