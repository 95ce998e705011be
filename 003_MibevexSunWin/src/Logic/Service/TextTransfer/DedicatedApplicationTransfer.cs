/*
 * Tries to put text straight into the focused application, first through Word integration when
 * enabled and then through an optional TSF agent host. It returns true as soon as one path accepts
 * the text. It returns false when both paths are skipped or decline, so the caller can fall back
 * to another transfer.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.Sun.TextBoxReader.Tsf;
using Mibevex.Sun.TextBoxReader.Word;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Service.TextTransfer;

public class DedicatedApplicationTransfer : BaseNotifyPropertyChanged
{
    private readonly ILogger<DedicatedApplicationTransfer> logger;
    private readonly TsfAgentHost? tsfAgentHost;
    private bool _EnableWordTransfer;

    public bool EnableWordTransfer
    {
        get { return _EnableWordTransfer; }
        set { SetField(ref _EnableWordTransfer, value); }
    }

    public DedicatedApplicationTransfer(
        ILogger<DedicatedApplicationTransfer> logger,
        StoredUserSettings storedUserSettings,
        TsfAgentHost? tsfAgentHost = null)
    {
        this.logger = logger;
        this.tsfAgentHost = tsfAgentHost;
        // The double negation means only an explicit false turns Word transfer off; any other
        // stored value turns it on.
        EnableWordTransfer = !(storedUserSettings.EnableDedicatedWordTransfer == false);
    }

    public bool Transfer(string text)
    {
        if (EnableWordTransfer)
        {
            logger.LogInformation("Tests if Microsoft Word is in focus for late binding Microsoft.Office.Interop.Word");
            // The Word attempt targets whatever window is in the foreground at the moment of the
            // call.
            if (WordTextIntegration.TryInsertText(WindowUtility.GetForegroundWindow(), text))
            {
                logger.LogInformation("Successfully transfered the text to Word using Microsoft.Office.Interop.Word ({Length} chars)", text.Length);
                return true;
            }
            else
            {
                logger.LogInformation("Could not use late binding Microsoft.Office.Interop.Word");
            }
        }

        // The TSF host is optional and stays null when it is not supplied; a failed or disabled
        // Word attempt falls through to it rather than returning.
        if (tsfAgentHost is not null)
        {
            if (tsfAgentHost.TryInsert(text))
            {
                logger.LogInformation("Successfully transfered the text using Text Services Framework ({Length} chars)", text.Length);
                return true;
            }

            logger.LogInformation("Could not transfer using Text Services Framework");
        }

        return false;
    }
}
