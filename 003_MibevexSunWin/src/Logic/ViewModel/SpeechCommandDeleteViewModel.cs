/*
 * Holds the count of speech commands selected for deletion as a bindable property set through
 * SetField.
 */
using Mibevex.Sun.Shared.SpeechCommands;

namespace Mibevex.SunWin.Logic.ViewModel;

public class SpeechCommandDeleteViewModel:ViewModelBase
{

    private int _NumberOfSelectedSpeechCommands;
    public int NumberOfSelectedSpeechCommands
    {
        get => _NumberOfSelectedSpeechCommands;
        set => SetField(ref _NumberOfSelectedSpeechCommands, value);
    }

}
