/*
 * Kinds of action. Each action class writes its own value into BaseAction.Type in its constructor.
 */
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Mibevex.Sun.Shared.SpeechCommands;

public enum ActionType
{
    Recognition,
    Text,
    Keypress,
    Shortcut,
    Run,
    ExecuteCommand,
    Mousepress,
    MouseMove,
    MouseScroll,
    Wait,
}
