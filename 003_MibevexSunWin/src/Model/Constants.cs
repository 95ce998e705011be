/*
 * Shared audio defaults: a 16 kHz sample rate, default microphone settings with silence detection
 * on, and a 16-bit mono wave format at that rate.
 */
using NAudio.Wave;

namespace Mibevex.SunWin.Model
{
    public static class Constants
    {
        public const int DefaultSampleRate = 16000;

        public static Mibevex.AudioIn.Settings.MicrophoneSettings DefaultMicrophoneSettings { get; } = new()
        {
            EnableSilenceDetection = true,
            SilenceThreashold = 30,
            TrailingSilence = 250,
            SaveAllAudio = false,
        };

        public static WaveFormat WantedWaveFormat { get; } = new WaveFormat(DefaultSampleRate, 16, 1);
    }
}
