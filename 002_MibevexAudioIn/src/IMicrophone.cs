using System;
using Mibevex.AudioIn.Silence_Detection;

namespace Mibevex.AudioIn
{
    /// <summary>
    /// An audio source that behaves like a microphone: a live device or a file played as one.
    /// Raw audio is raised in the format the Get* methods report.
    /// </summary>
    public interface IMicrophone : IDisposable
    {
        event EventHandler OnAudioInputStopped;
        event EventHandler<byte[]> OnRawAudioAvailable;

        SilenceDetectionFilter SilenceDetection { get; }

        int GetSampleRate();
        int GetChannels();
        int GetBitsPerSample();

        void StartRecording();
        void StopRecording();
    }
}
