/*
 * Pairs a speech command that fired during parsing with the collection it came from. The parser
 * adds one per isolated hit and one per non-isolated match.
 */
using Mibevex.Sun.Shared.SpeechCommands;
using WindowsInput.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Resources;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;
using Mibevex.Sun.Shared;
using System.Windows;
using Mibevex.SunWin.Model;

namespace Mibevex.SunWin.Logic.Service.SpeechCommands
{
    public record SpeechActionCommandResult(SpeechCommand Command, SpeechCommandsCollection FromCollection);
}
