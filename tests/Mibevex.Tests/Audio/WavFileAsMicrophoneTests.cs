using Mibevex.AudioIn;
using Mibevex.AudioIn.Settings;
using NAudio.Wave;

namespace Mibevex.Tests.Audio;

public class WavFileAsMicrophoneTests
{
    [Fact]
    public void RaisesTheRawAudioOfTheFileThenStops()
    {
        string file = Path.Combine(Path.GetTempPath(), $"wav-as-mic-{Guid.NewGuid()}.wav");
        byte[] audio = TestAudio.Tone(16000, 0.5);
        using (var writer = new WaveFileWriter(file, new WaveFormat(16000, 16, 1)))
        {
            writer.Write(audio, 0, audio.Length);
        }

        try
        {
            var settings = new MicrophoneSettings { EnableSilenceDetection = false, SaveAllAudio = false, TrailingSilence = 250, SilenceThreashold = 30 };
            var received = new List<byte>();
            int chunksAfterDispose = 0;
            bool disposed = false;
            using var endOfFile = new ManualResetEventSlim();
            var microphone = new WavFileAsMicrophone(settings, file);
            microphone.OnEndOfFile += (_, _) => endOfFile.Set();
            microphone.OnRawAudioAvailable += (_, chunk) =>
            {
                if (disposed)
                {
                    chunksAfterDispose++;
                }
                else if (!endOfFile.IsSet)
                {
                    received.AddRange(chunk);
                }
            };

            microphone.StartRecording();
            Assert.True(endOfFile.Wait(TimeSpan.FromSeconds(10)));
            microphone.StopRecording();
            microphone.Dispose();
            disposed = true;
            Thread.Sleep(150);

            Assert.Equal(audio, received);
            Assert.Equal(0, chunksAfterDispose);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
