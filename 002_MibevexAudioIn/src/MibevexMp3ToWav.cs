/*
 * Decodes an MP3 stream into PCM chunks in a requested wave format and measures its playing time.
 * The constructor parses the leading tag, the first frame and an optional trailing 128-byte tag,
 * then rewinds to the first audio frame. ConvertToPcm fills a MemoryStream through ReadIntoStream,
 * which pulls frames one at a time, decodes them with a lazily created ACM decompressor and
 * converts each piece with WaveFormatConversionStream. Decoded bytes that do not fit the requested
 * count stay in decompressBuffer and are written first on the next call, so successive
 * ConvertToPcm calls continue where the previous one stopped.
 */
using System;
using System.IO;
using NAudio;
using NAudio.Wave;

namespace Mibevex.AudioIn
{
  public class MibevexMp3ToWav : IDisposable
  {
    // In:
    Stream mp3Stream;
    WaveFormat outFormat;
    Mp3WaveFormat currentMp3Format;

    // Properties:
    readonly long mp3DataLength;

    // Constants & data storage:
    readonly long dataStartPosition;
    readonly int frameLengthInBytes;
    readonly Id3v2Tag id3v2Tag;
    readonly XingHeader xingHeader;
    readonly byte[] id3v1Tag;

    /// <summary>
    /// The decompressor is built from the first frame read and then reused; decompressBuffer holds
    /// one decoded frame, and decompressBufferOffset and decompressLeftovers mark the part of it
    /// not yet written out.
    /// </summary>
    MibevexAcmMp3FrameDecompressor decompressor;
    byte[] decompressBuffer;
    int decompressBufferOffset;
    int decompressLeftovers;

    public MibevexMp3ToWav(Stream inputStream, int sampleRate, int bitsPerSample, int channels)
      : this(inputStream, new WaveFormat(sampleRate, bitsPerSample, channels)) { }

    readonly object repositionLock = new object();

    /// <summary>
    /// Needs a seekable stream with at least one frame; the trailing tag check sets Position to
    /// Length - 128, so the stream must also be at least 128 bytes long.
    /// </summary>
    public MibevexMp3ToWav(Stream inputStream, WaveFormat outFormat)
    {
      this.outFormat = outFormat;
      this.mp3Stream = inputStream;
      this.id3v2Tag = Id3v2Tag.ReadTag(mp3Stream);
      // Without a Xing header this stays at the first frame, so that frame is decoded again after
      // the rewind at the end of the constructor.
      this.dataStartPosition = mp3Stream.Position;
      var firstFrame = Mp3Frame.LoadFromStream(mp3Stream);
      this.frameLengthInBytes = firstFrame.FrameLength;
      this.xingHeader = XingHeader.LoadXingHeader(firstFrame);
      // If the header exists, we can skip over it when decoding the rest of the file
      if (this.xingHeader != null) dataStartPosition = mp3Stream.Position;

      // Example: a 5,000,000-byte stream with 4,096 bytes of leading tag and a trailing tag gives
      // 5,000,000 - 4,096 - 128 = 4,995,776 bytes.
      this.mp3DataLength = mp3Stream.Length - dataStartPosition;

      // id3v1 tags are 128 bytes
      // header is TAG, fields are fixed size, strings null padded
      mp3Stream.Position = mp3Stream.Length - 128;
      byte[] id3v1 = new byte[128];
      // Only the three marker bytes are read; the rest of the array stays zero when it is kept as
      // id3v1Tag.
      mp3Stream.Read(id3v1, 0, 3);
      if ((id3v1[0] == 'T') && (id3v1[1] == 'A') && (id3v1[2] == 'G'))
      {
        id3v1Tag = id3v1;
        mp3DataLength -= 128;
      }

      mp3Stream.Position = this.dataStartPosition;
    }

    Mp3Frame ReadNextFrame()
    {
      return ReadNextFrame(true);
    }

    /// <summary>
    /// With readData false the frame payload is skipped, which is enough for timing. A truncated
    /// last frame yields null, the same as a clean end of stream.
    /// </summary>
    Mp3Frame ReadNextFrame(bool readData)
    {
      Mp3Frame frame = null;
      try
      {
        frame = Mp3Frame.LoadFromStream(mp3Stream, readData);
      }
      catch (EndOfStreamException)
      {
      }
      return frame;
    }

    /// <summary>
    /// Returns decoded bytes consumed, counted in the decompressor's output format; the bytes
    /// written to inputStream are the converted form, so their count follows outFormat instead. The
    /// lock keeps concurrent callers from interleaving frame reads with the leftover bookkeeping.
    /// </summary>
    int ReadIntoStream(Stream inputStream, int numOfBytes, WaveFormat outFormat)
    {
      // Used to keep track of the number of bytes read for this method call
      int totalBytesRead = 0;
      int totalBytesReadFromStream = 0;

      lock (repositionLock)
      {
        // If the leftovers alone cover numOfBytes, the loop below is skipped and no frame is read.
        if (decompressLeftovers != 0)
        {
          int amountToCopy = Math.Min(decompressLeftovers, numOfBytes);
          byte[] sample = new byte[amountToCopy];
          Array.Copy(decompressBuffer, decompressBufferOffset, sample, 0, amountToCopy);
          using (MemoryStream ms = new MemoryStream(sample))
          using (WaveStream rawStream = new RawSourceWaveStream(ms, decompressor.OutputFormat))
          using (var convertStream = new WaveFormatConversionStream(outFormat, rawStream))
          {
            convertStream.CopyTo(inputStream);
          }
          decompressLeftovers -= amountToCopy;
          if (decompressLeftovers == 0)
            decompressBufferOffset = 0;
          else
            decompressBufferOffset += amountToCopy;

          totalBytesRead += amountToCopy;
          totalBytesReadFromStream += amountToCopy;
        }

        // Ends early at the end of the stream, so the result can be below numOfBytes, and 0 once
        // nothing is left.
        while (totalBytesRead < numOfBytes)
        {
          Mp3Frame frame = ReadNextFrame();

          if (frame == null) break;

          if (decompressor == null)
          {
            currentMp3Format = new Mp3WaveFormat(
              frame.SampleRate,
              frame.ChannelMode == ChannelMode.Mono ? 1 : 2,
              this.frameLengthInBytes,
              frame.BitRate);
            decompressor = new MibevexAcmMp3FrameDecompressor(currentMp3Format);
          }

          int sizeOfFrameHeader = decompressor.OutputFormat.BitsPerSample / 8 *
                                  decompressor.OutputFormat.Channels;
          // A new buffer for every frame; any leftovers were fully written above, so nothing
          // pending is lost. Example: 16-bit stereo gives 2 * 2 = 4 bytes per sample frame and
          // 1152 * 4 * 2 = 9,216 bytes.
          decompressBuffer = new byte[1152 * sizeOfFrameHeader * 2];

          // Decompress the samples:
          int sampleCount;
          try
          {
            sampleCount = decompressor.DecompressFrame(frame, decompressBuffer, 0);
          }
          catch (MmException)
          {
            // On an ACM error the decompressor is rebuilt from this frame's parameters and the
            // frame is decoded once more; a second failure propagates to the caller.
            currentMp3Format = new Mp3WaveFormat(
                                    frame.SampleRate,
                                    frame.ChannelMode == ChannelMode.Mono ? 1 : 2,
                                    frameLengthInBytes,
                                    frame.BitRate);
            decompressor = new MibevexAcmMp3FrameDecompressor(currentMp3Format);
            sampleCount = decompressor.DecompressFrame(frame, decompressBuffer, 0);
          }

          // Example: 9,000 bytes requested, 4,608 already written and 4,608 decoded, so 4,392 are
          // copied and the other 216 become leftovers.
          int bytesToCopy = Math.Min(sampleCount, numOfBytes - totalBytesRead);
          byte[] sample = new byte[bytesToCopy];
          // The offset is 0 here, because a partial copy always ends the loop.
          Array.Copy(decompressBuffer, decompressBufferOffset, sample, 0, bytesToCopy);

          //Convert the bytes to a wave format and pass them along the stream
          using (MemoryStream ms = new MemoryStream(sample))
          {
            using (WaveStream rawStream = new RawSourceWaveStream(ms, decompressor.OutputFormat))
            {
              using (var convertStream = new WaveFormatConversionStream(outFormat, rawStream))
              {
                convertStream.CopyTo(inputStream);
              }
            }
          }
          //Set positions and reset leftover counter and variables
          if (bytesToCopy < sampleCount)
          {
            decompressBufferOffset = bytesToCopy;
            decompressLeftovers = sampleCount - bytesToCopy;
          }
          else
          {
            decompressBufferOffset = 0;
            decompressLeftovers = 0;
          }

          totalBytesReadFromStream += bytesToCopy;
          totalBytesRead += bytesToCopy;
        }
      }

      return totalBytesRead;
    }

    /// <summary>
    /// Sums frame durations from the current position to the end, not from the start, then restores
    /// the position. Example: a 1,152-sample frame at 44,100 Hz adds about 26.12 ms.
    /// </summary>
    public double CalculateTotalTime()
    {
      //Reset position in stream back to what it was
      var oldSteamPosition = mp3Stream.Position;
      double totalTimeInMilliseconds = 0;
      Mp3Frame frame;
      //Go through all the frames and add the length of each frame
      //to get the total length of the sound file in Milliseconds
      for (frame = ReadNextFrame(false); frame != null; frame = ReadNextFrame(false))
      {
        double frameLength = ((double)frame.SampleCount / frame.SampleRate) * 1000;
        totalTimeInMilliseconds += frameLength;
      }

      //Sets the position back to the original
      mp3Stream.Position = oldSteamPosition;
      return totalTimeInMilliseconds;
    }

    public Stream ConvertToPcm(int sampleRate, int bitsPerSample, int channels, int bytesToRead)
    {
      WaveFormat outFormat = new WaveFormat(sampleRate, bitsPerSample, channels);

      return ConvertToPcm(outFormat, bytesToRead);
    }

    /// <summary>
    /// bytesToRead only sets the initial capacity; Length is what was written, and it is 0 once the
    /// MP3 is exhausted. If an EndOfStreamException escapes, the stream comes back unrewound.
    /// </summary>
    public Stream ConvertToPcm(WaveFormat outFormat, int bytesToRead)
    {
      Stream fileStream = new MemoryStream(bytesToRead);

      try
      {
        ReadIntoStream(fileStream, bytesToRead, outFormat);
        fileStream.Position = 0;
      }
      catch (EndOfStreamException)
      {
      }

      return fileStream;
    }

    /// <summary>
    /// Drops decoder state only; the input stream stays open and belongs to the caller.
    /// </summary>
    public void Dispose()
    {
      decompressBuffer = null;
      decompressor = null;
    }
  }
}
