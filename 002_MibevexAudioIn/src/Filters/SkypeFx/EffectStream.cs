using System;
using System.Collections.Generic;
using NAudio.Wave;

namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// Passes the samples of a mono or stereo source through its effects, in the order they were
    /// added. It ends when the source ends.
    /// </summary>
    public class EffectStream : ISampleProvider
    {
        private readonly ISampleProvider source;
        private readonly List<Effect> effects = new List<Effect>();
        private readonly object effectLock = new object();

        public EffectStream(ISampleProvider source)
        {
            if (source.WaveFormat.Channels > 2)
            {
                throw new ArgumentException("Only mono and stereo sources are supported.", nameof(source));
            }
            this.source = source;
        }

        public WaveFormat WaveFormat => source.WaveFormat;

        public void AddEffect(Effect effect)
        {
            effect.SampleRate = source.WaveFormat.SampleRate;
            effect.Init();
            lock (effectLock)
            {
                effects.Add(effect);
            }
        }

        public bool RemoveEffect(Effect effect)
        {
            lock (effectLock)
            {
                return effects.Remove(effect);
            }
        }

        public int Read(Span<float> buffer)
        {
            int read = source.Read(buffer);
            int channels = source.WaveFormat.Channels;

            lock (effectLock)
            {
                if (effects.Count == 0)
                {
                    return read;
                }

                for (int i = 0; i + channels <= read; i += channels)
                {
                    float left = buffer[i];
                    float right = channels == 2 ? buffer[i + 1] : left;
                    foreach (var effect in effects)
                    {
                        effect.Sample(ref left, ref right);
                    }
                    buffer[i] = left;
                    if (channels == 2)
                    {
                        buffer[i + 1] = right;
                    }
                }
            }
            return read;
        }
    }
}
