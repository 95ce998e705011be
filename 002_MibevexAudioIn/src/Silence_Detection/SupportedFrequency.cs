namespace Mibevex.AudioIn.Silence_Detection
{
    /// <summary>
    /// Sample rates the silence filter has coefficients for. Each member's value is its rate in Hz,
    /// because buffer sizes are computed from it.
    /// </summary>
    public enum SupportedFrequency
    {
        Pcm_8000_Hz = 8000,
        Pcm_11000_Hz = 11000,
        Pcm_11025_Hz = 11025,
        Pcm_16000_Hz = 16000,
        Pcm_22000_Hz = 22000,
        Pcm_22050_Hz = 22050,
        Pcm_32000_Hz = 32000,
        Pcm_44000_Hz = 44000,
        Pcm_44100_Hz = 44100,
        Pcm_48000_Hz = 48000,
        Pcm_64000_Hz = 64000,
        Pcm_88200_Hz = 88200,
        Pcm_176400_Hz = 176400
    }
}
