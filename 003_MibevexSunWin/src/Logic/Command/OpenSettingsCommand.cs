/*
 * Opens the settings window by calling Open on the injected ISettingsWindow after logging. The
 * parameter is ignored, and this command doesn't handle window creation, threading or reuse
 * itself.
 */
using System.Windows;
using System.Windows.Threading;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Logic.ViewModel;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class OpenSettingsCommand : BaseCommand
    {
        private readonly ISettingsWindow interfaceFactory;
        private readonly ILogger<OpenSettingsCommand> logger;
        public OpenSettingsCommand(ISettingsWindow interfaceFactory, ILogger<OpenSettingsCommand> logger)
        {
            this.interfaceFactory = interfaceFactory;
            this.logger = logger;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executing command: Open Settings");
            interfaceFactory.Open();
        }
    }
}
