/*
 * Command that closes the dictation box window and then sets the dictation box text to empty. It
 * is enabled only while IDictationBoxWindow reports the window as open.
 */
using Mibevex.SunWin.Logic.Interface;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command;

public class CloseDictationBoxCommand : BaseCommand
{
    private readonly IDictationBoxWindow dictationBoxWindow;
    private readonly IDictationBox dictationBox;
    private readonly ILogger<CloseDictationBoxCommand> logger;

    public CloseDictationBoxCommand(IDictationBoxWindow dictationBoxWindow, IDictationBox dictationBox, ILogger<CloseDictationBoxCommand> logger)
    {
        this.dictationBoxWindow = dictationBoxWindow;
        this.dictationBox = dictationBox;
        this.logger = logger;
    }

    public override bool CanExecute(object parameter)
    {
        return dictationBoxWindow.IsOpen;
    }

    public override void Execute(object parameter)
    {
        logger.LogInformation("Executes command: CloseDictationBoxCommand");
        dictationBoxWindow.Close();
        dictationBox.Text = string.Empty;
    }
}
