/*
 * Pairs a sequence of speech commands with a collection name.
 */
using System.Collections.Generic;

#nullable enable

namespace Mibevex.SunWin.Model;

public record class SpeechCommandsCollection(IEnumerable<SpeechCommand> SpeechCommands, string CollectionName);
