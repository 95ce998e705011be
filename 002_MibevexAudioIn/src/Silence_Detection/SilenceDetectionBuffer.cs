namespace Mibevex.AudioIn.Silence_Detection
{
    // Structure used to store audio data till it is decided wether the audio is in silence or not
    internal class SilenceDetectionBuffer
    {
        /// <summary>
        /// BufferFillIndex marks how much of Buffer holds audio; HaveBeenReturned marks whether it
        /// has been handed on already.
        /// </summary>
        public byte[] Buffer { get; set; }
        public int BufferFillIndex { get; set; }

        public bool IsBufferInSilence { get; set; }

        public bool HaveBeenReturned { get; set; }

        public SilenceDetectionBuffer()
        {

        }
    }
}
