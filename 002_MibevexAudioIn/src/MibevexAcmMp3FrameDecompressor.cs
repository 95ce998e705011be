using NAudio.Wave;
using NAudio.Wave.Compression;
using System;

namespace Mibevex.AudioIn
{
    /// <summary>
    /// Decodes one MP3 frame at a time with ACM into the suggested PCM format; the stream is never
    /// disposed here.
    /// </summary>
    public class MibevexAcmMp3FrameDecompressor
    {
        private AcmStream conversionStream;

        public WaveFormat OutputFormat { get; private set; }

        public MibevexAcmMp3FrameDecompressor(WaveFormat sourceFormat)
        {
            OutputFormat = AcmStream.SuggestPcmFormat(sourceFormat);
            conversionStream = new AcmStream(sourceFormat, OutputFormat);
        }

        public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset)
        {
            // The frame must fit in the ACM SourceBuffer.
            Array.Copy(frame.RawData, 0, conversionStream.SourceBuffer, 0, frame.FrameLength);
            int sourceBytesConverted = 0;
            int bytes = conversionStream.Convert(frame.FrameLength, out sourceBytesConverted);
            if(sourceBytesConverted != frame.FrameLength)
            {
                // frame.FrameLength should be the exact amount used
                // but if for some reason it wasn't
                // maintain the convention of this method to return the converted length
                throw new InvalidOperationException(String.Format("Couldn't convert the whole MP3 frame (converted {0}/{1})", sourceBytesConverted, frame.FrameLength)); // should never happen
            }
            // dest needs room for the converted bytes at destOffset; the return value is the
            // number of PCM bytes written.
            Array.Copy(conversionStream.DestBuffer, 0, dest, destOffset, bytes);
            return bytes;
        }
    }
}
