using Mibevex.SunWin.Logic.Service;

namespace Mibevex.Tests.Hotkeys;

public class GrundigButtonInterpreterTests
{
    private const int RecPlayStop = GrundigButtonInterpreter.MicStatRecPlayStop;
    private const int Rec = GrundigButtonInterpreter.MicStatRec;
    private const int Play = GrundigButtonInterpreter.MicStatPlay;
    private const int Click = GrundigButtonInterpreter.ClickTypeClick;
    private const int Down = GrundigButtonInterpreter.ClickTypeButtonDown;
    private const int Up = GrundigButtonInterpreter.ClickTypeButtonUp;

    [Fact]
    public void The_record_button_toggles_once_per_press_on_its_release()
    {
        var interpreter = new GrundigButtonInterpreter();

        Assert.False(interpreter.ShouldToggle(GrundigDeviceLayout.PushButtons, RecPlayStop, Down, isRecognizerRunning: false, pushToTalk: false));
        Assert.True(interpreter.ShouldToggle(GrundigDeviceLayout.PushButtons, RecPlayStop, Up, isRecognizerRunning: false, pushToTalk: false));
        // Another button does not toggle.
        Assert.False(interpreter.ShouldToggle(GrundigDeviceLayout.PushButtons, Play, Up, isRecognizerRunning: false, pushToTalk: false));
    }

    [Fact]
    public void With_push_to_talk_the_press_only_starts_and_the_release_only_stops()
    {
        var interpreter = new GrundigButtonInterpreter();

        Assert.True(interpreter.ShouldToggle(GrundigDeviceLayout.GrundigSlideSwitch, Rec, Down, isRecognizerRunning: false, pushToTalk: true));
        Assert.False(interpreter.ShouldToggle(GrundigDeviceLayout.GrundigSlideSwitch, Rec, Down, isRecognizerRunning: true, pushToTalk: true));
        Assert.True(interpreter.ShouldToggle(GrundigDeviceLayout.GrundigSlideSwitch, Rec, Up, isRecognizerRunning: true, pushToTalk: true));
        Assert.False(interpreter.ShouldToggle(GrundigDeviceLayout.GrundigSlideSwitch, Rec, Up, isRecognizerRunning: false, pushToTalk: true));
    }

    [Fact]
    public void The_international_slide_switch_starts_on_entering_record_and_stops_on_leaving_it()
    {
        var interpreter = new GrundigButtonInterpreter();
        var layout = GrundigDeviceLayout.InternationalSlideSwitch;

        Assert.True(interpreter.ShouldToggle(layout, Rec, Click, isRecognizerRunning: false, pushToTalk: false));
        // The switch reports its record position again: that is no new toggle.
        Assert.False(interpreter.ShouldToggle(layout, Rec, Click, isRecognizerRunning: true, pushToTalk: false));
        Assert.True(interpreter.ShouldToggle(layout, Play, Click, isRecognizerRunning: true, pushToTalk: false));
        // Leaving play for another position while stopped does nothing.
        Assert.False(interpreter.ShouldToggle(layout, GrundigButtonInterpreter.MicStatStop, Click, isRecognizerRunning: false, pushToTalk: false));
    }
}
