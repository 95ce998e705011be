/*
 * Holds a parse result: the ordered actions to perform and the commands that fired. A command
 * appears once for each match that produced its actions.
 */
using System.Collections.Generic;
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
    public record SpeechActionResults(List<BaseAction> Actions, List<SpeechActionCommandResult> SpeechCommands);
}
