// Stand-in for NAudio.Lame's LameMP3FileWriter (package NAudio.Lame, not served here). The LAME
// MP3 encoder can't be had, so this is a plain stand-in: it takes the PCM written to it in the
// given format and discards it; no MP3 file is written.
using System;
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    public class LameMP3FileWriter : Stream
    {
        private long length;

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality)
        {
            if (format == null)
            {
                throw new ArgumentNullException(nameof(format));
            }
            OutFileName = outFileName;
            WaveFormat = format;
            Preset = quality;
        }

        public string OutFileName { get; }
        public WaveFormat WaveFormat { get; }
        public LAMEPreset Preset { get; }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => length;
        public override long Position { get => length; set => throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count)
        {
            length += count;
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
