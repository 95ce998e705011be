using Mibevex.SunWin.Logic.Service;

namespace Mibevex.Tests.Hotkeys;

/// <summary>
/// The audio scores from before a REC press and after its release tell whether the RecMic
/// microphone is live.
/// </summary>
public class OlympusRecButtonTests
{
    [Fact]
    public void A_clear_rise_in_audio_reads_as_live_and_a_clear_fall_as_muted()
    {
        Assert.True(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.001, 0.004));
        Assert.False(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.004, 0.001));
        // From silence any sound is live, and into silence is muted.
        Assert.True(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.0, 0.001));
        Assert.False(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.001, 0.0));
    }

    [Fact]
    public void A_small_drift_or_silence_on_both_sides_decides_nothing()
    {
        Assert.Null(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.0010, 0.0011));
        Assert.Null(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.0011, 0.0010));
        Assert.Null(OlympusRecMicAudioMonitor.IsLiveAfterPress(0.0, 0.0));
    }
}
