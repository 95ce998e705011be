/*
 * Wraps speech commands and a timestamp for saving. The constructor clears Execute on the
 * ActionExecuteCommand instances it is given, so the caller's own objects lose their delegates
 * too.
 */
using System.Runtime.CompilerServices;

namespace Mibevex.Sun.Shared.SpeechCommands;

public class SpeechCommandFileContainer
{
    public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.Now;
    public IEnumerable<SpeechCommand> SpeechCommands { get; set; } = [];

    public SpeechCommandFileContainer() { }

    public SpeechCommandFileContainer(IEnumerable<SpeechCommand> speechCommands)
    {
        foreach (var speechCommand in speechCommands)
        {
            foreach (var action in speechCommand.Actions)
            {
                if (action is ActionExecuteCommand actionExecuteCommand)
                {
                    actionExecuteCommand.Execute = null;
                }
            }
        }
        // Stored as passed, so a lazy sequence is enumerated again on later reads.
        SpeechCommands = speechCommands;
    }
}
