/*
 * Common base of the actions. Only derived classes can set Type.
 */
namespace Mibevex.Sun.Shared.SpeechCommands;

public class BaseAction
{
    public ActionType Type { get; protected set; }
}
