/*
 * Records that pair each set of speech commands with its source's metadata. ActiveSpeechCommands
 * reads the metadata to filter sets by recognizer type and to build collection names from the
 * recognizer type and group names.
 */
using System.Collections.Generic;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Model
{
    public record UserGlobalSpeechCommandsWithInfo(IEnumerable<SpeechCommand> SpeechCommands, UserGlobalSpeechCommands Information);
    public record UserRecognizerTypeSpecificSpeechCommandsWithInfo(IEnumerable<SpeechCommand> SpeechCommands, UserRecognizerTypeSpecificSpeechCommands Information);
    public record GroupSpeechCommandsWithInfo(IEnumerable<SpeechCommand> SpeechCommands, GroupSpeechCommands Information);
    public record RecognizerTypeSpeechCommandsWithInfo(IEnumerable<SpeechCommand> SpeechCommands, RecognizerTypeSpeechCommands Information);
}
