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
    public class ToggleItalicCommand : BaseCommand
    {
        private readonly ITextTransferService textTransferService;
        private readonly ILogger<ToggleItalicCommand> logger;
        /// <summary>
        /// Created once in the constructor and reused every time the fallback is needed.
        /// </summary>
        private readonly List<BaseAction> italicShortCut;

        public ToggleItalicCommand(ITextTransferService textTransferService, ILogger<ToggleItalicCommand> logger)
        {
            this.textTransferService = textTransferService;
            this.logger = logger;
            italicShortCut = new List<BaseAction>{
                new ActionShortcut{
                    Key = VirtualKeyCode.VK_I,
                    Modifiers = new List<VirtualKeyCode> {VirtualKeyCode.LCONTROL}
                }
            };
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: Toggle Italic");

            var windowHandle = WindowUtility.GetForegroundWindow();
            // The foreground window is resolved at execution time, and the parameter is ignored.
            if (WordTextIntegration.TryToggleItalic(windowHandle))
            {
                logger.LogInformation("Toggled Italic using Microsoft.Office.Interop.Word");
            }
            else
            {
                // Used whenever WordTextIntegration returns false, so italic toggling still goes
                // through a keystroke. Transfer delivers the shortcut keys instead of text.
                logger.LogInformation("Toggled Italic by sending CTRL + I shortcut");
                textTransferService.Transfer(italicShortCut);
            }
        }
    }
}
