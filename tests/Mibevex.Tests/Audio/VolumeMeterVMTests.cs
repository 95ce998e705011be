using Mibevex.AudioIn.Silence_Detection;
using Mibevex.AudioIn.UI;

namespace Mibevex.Tests.Audio;

public class VolumeMeterVMTests
{
    [Fact]
    public void DecibelEventsOfTheFilterBecomeCurrentVolume()
    {
        var filter = new SilenceDetectionFilter(16000, 250, 30);
        var viewModel = new VolumeMeterVM { UpdateSpeed = 10 };
        viewModel.SetVolumeMeterSource(filter);
        double decibel = 0;
        filter.DecibelUpdate += (_, db) => decibel = db;
        viewModel.SetInactiveVolume(5);

        viewModel.Start();
        try
        {
            filter.FilterAudio(TestAudio.Tone(16000, 0.1));
            var deadline = DateTime.UtcNow.AddSeconds(5);
            while (Math.Abs(viewModel.CurrentVolume - decibel) > 0.5 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(10);
            }
            Assert.InRange(viewModel.CurrentVolume, decibel - 0.5, decibel + 0.5);
        }
        finally
        {
            viewModel.Stop();
        }

        // Stopped, the meter shows the inactive volume.
        Assert.Equal(5, viewModel.CurrentVolume);
    }
}
