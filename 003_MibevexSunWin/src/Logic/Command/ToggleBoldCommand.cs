/*
 * Toggles bold formatting in the foreground window. It first tries WordTextIntegration with the
 * window's handle. If that returns false, it sends a Ctrl+B shortcut through ITextTransferService,
 * so bold still works in applications that WordTextIntegration doesn't handle.
 */
using System.Collections.Generic;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.Sun.Shared.SpeechCommands;
using Microsoft.Extensions.Logging;
using WindowsInput.Native;

namespace Mibevex.SunWin.Logic.Command
{
    public class ToggleBoldCommand : BaseCommand
    {
        private readonly ITextTransferService textTransferService;
        private readonly ILogger<ToggleBoldCommand> logger;
        /// <summary>
        /// Built once in the constructor and reused on every fallback.
        /// </summary>
        private readonly List<BaseAction> boldShortCut;

        public ToggleBoldCommand(ITextTransferService textTransferService, ILogger<ToggleBoldCommand> logger)
        {
            this.textTransferService = textTransferService;
            this.logger = logger;
            // One shortcut action: the B key pressed with left Control held as its only modifier.
            boldShortCut = new List<BaseAction>{
                new ActionShortcut{
                    Key = VirtualKeyCode.VK_B,
                    Modifiers = new List<VirtualKeyCode> {VirtualKeyCode.LCONTROL}
                }
            };
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: Toggle bold");

            var windowHandle = WindowUtility.GetForegroundWindow();
            // The handle is taken when Execute runs, and the parameter is ignored.
            if (WordTextIntegration.TryToggleBold(windowHandle))
            {
                logger.LogInformation("Toggled bold using Microsoft.Office.Interop.Word");
            }
            else
            {
                // Reached whenever WordTextIntegration returns false. The shortcut goes through
                // Transfer, so it is sent to the foreground window rather than through
                // WordTextIntegration.
                logger.LogInformation("Toggled bold by sending CTRL + B shortcut");
                textTransferService.Transfer(boldShortCut);
            }
        }
    }
}
