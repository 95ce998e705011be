// Stand-in for the speech recognizer behind the master's speech websocket (see StandInServer.cs):
// it cannot recognize speech, so it finds the voiced stretches of the received PCM by their
// energy and reports one result per stretch, timed from the sample counts.

namespace Mibevex.StandInServer;

/// <summary>A voiced stretch: start and length in seconds, the share of voiced frames in it and, for a final one, its PCM.</summary>
public record VoicedSegment(bool Final, double Start, double Length, double VoicedShare, byte[] Pcm);

/// <summary>
/// Cuts interleaved 16-bit little-endian PCM into voiced stretches: a frame whose RMS reaches
/// the threshold is voiced; a stretch ends after the hangover of unvoiced frames, and a stretch
/// shorter than the minimum is dropped. While a stretch lasts, a partial is reported every
/// partial interval.
/// </summary>
public class VoicedSegmenter
{
    private readonly int sampleRate;
    private readonly int channels;
    private readonly int frameBytes;
    private readonly int samplesPerFrame;
    private readonly double threshold;
    private readonly int hangoverFrames;
    private readonly int minimumVoicedFrames;
    private readonly int partialFrames;
    private readonly byte[] frame;
    private int frameFill;
    private long frameIndex;
    private long segmentStart = -1;
    private long lastVoiced;
    private int voicedFrames;
    private long lastPartial;
    private readonly MemoryStream segmentPcm = new();

    public VoicedSegmenter(int sampleRate, int channels, StandInOptions options)
    {
        this.sampleRate = sampleRate;
        this.channels = channels;
        samplesPerFrame = Math.Max(1, (int)(sampleRate * options.FrameLength.TotalSeconds));
        frameBytes = samplesPerFrame * channels * 2;
        frame = new byte[frameBytes];
        threshold = options.VoicedFrameRms;
        hangoverFrames = Math.Max(1, (int)Math.Round(options.Hangover / options.FrameLength));
        minimumVoicedFrames = Math.Max(1, (int)Math.Round(options.MinimumVoiced / options.FrameLength));
        partialFrames = Math.Max(1, (int)Math.Round(options.PartialInterval / options.FrameLength));
    }

    public double FrameSeconds => (double)samplesPerFrame / sampleRate;

    public List<VoicedSegment> Add(ReadOnlySpan<byte> pcm)
    {
        var found = new List<VoicedSegment>();
        while (!pcm.IsEmpty)
        {
            var take = Math.Min(frameBytes - frameFill, pcm.Length);
            pcm[..take].CopyTo(frame.AsSpan(frameFill));
            frameFill += take;
            pcm = pcm[take..];
            if (frameFill == frameBytes)
            {
                AddFrame(frame, found);
                frameFill = 0;
            }
        }
        return found;
    }

    /// <summary>End of stream: a started stretch ends where its last voiced frame ends.</summary>
    public List<VoicedSegment> Flush()
    {
        var found = new List<VoicedSegment>();
        if (frameFill >= channels * 2)
        {
            // The last, partly filled frame counts as a whole one; its missing samples are silence.
            Array.Clear(frame, frameFill, frameBytes - frameFill);
            AddFrame(frame, found);
            frameFill = 0;
        }
        if (segmentStart >= 0)
        {
            EndSegment(found);
        }
        return found;
    }

    private void AddFrame(byte[] samples, List<VoicedSegment> found)
    {
        var voiced = Rms(samples) >= threshold;
        if (voiced)
        {
            if (segmentStart < 0)
            {
                segmentStart = frameIndex;
                lastPartial = frameIndex;
                voicedFrames = 0;
                segmentPcm.SetLength(0);
            }
            lastVoiced = frameIndex;
            voicedFrames++;
        }
        if (segmentStart >= 0)
        {
            segmentPcm.Write(samples, 0, frameBytes);
            if (!voiced && frameIndex - lastVoiced >= hangoverFrames)
            {
                EndSegment(found);
            }
            else if (voiced && voicedFrames >= minimumVoicedFrames && frameIndex - lastPartial >= partialFrames)
            {
                lastPartial = frameIndex;
                found.Add(Segment(false, lastVoiced + 1));
            }
        }
        frameIndex++;
    }

    private void EndSegment(List<VoicedSegment> found)
    {
        if (voicedFrames >= minimumVoicedFrames)
        {
            found.Add(Segment(true, lastVoiced + 1));
        }
        segmentStart = -1;
        segmentPcm.SetLength(0);
    }

    private VoicedSegment Segment(bool final, long endFrame)
    {
        var frames = endFrame - segmentStart;
        var pcm = final ? segmentPcm.GetBuffer().AsSpan(0, (int)(frames * frameBytes)).ToArray() : [];
        return new VoicedSegment(final, segmentStart * FrameSeconds, frames * FrameSeconds, (double)voicedFrames / frames, pcm);
    }

    private static double Rms(ReadOnlySpan<byte> pcm)
    {
        double sum = 0;
        var count = pcm.Length / 2;
        for (var i = 0; i < count; i++)
        {
            double sample = (short)(pcm[2 * i] | (pcm[2 * i + 1] << 8));
            sum += sample * sample;
        }
        return count == 0 ? 0 : Math.Sqrt(sum / count);
    }

    /// <summary>Log energy of each frame of mono-mixed PCM: the shape two recordings of the same word share.</summary>
    public static double[] Envelope(ReadOnlySpan<byte> pcm, int sampleRate, int channels, TimeSpan frameLength)
    {
        var frameBytes = Math.Max(1, (int)(sampleRate * frameLength.TotalSeconds)) * channels * 2;
        var envelope = new double[pcm.Length / frameBytes];
        for (var i = 0; i < envelope.Length; i++)
        {
            envelope[i] = Math.Log10(1 + Rms(pcm.Slice(i * frameBytes, frameBytes)));
        }
        return envelope;
    }
}
