using System;

namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// Pitch shifter: each channel is written into a window-long delay line and read back by two
    /// taps half a window apart that move at the pitch ratio. Near the ends of the window a tap
    /// fades out over the overlap time while the other plays at full gain.
    /// </summary>
    public class SuperPitch : Effect
    {
        private const int MaxWindowMs = 200;

        private readonly Slider pitchShift;
        private readonly Slider semitones;
        private readonly Slider octaves;
        private readonly Slider windowSize;
        private readonly Slider wetMix;
        private readonly Slider dryMix;
        private readonly Slider outputGain;
        private readonly Slider overlap;

        private float[] lineLeft = new float[1];
        private float[] lineRight = new float[1];
        private int writeIndex;
        private double tapDelay;

        private double ratio = 1;
        private int windowSamples = 1;
        private double overlapSamples = 1;
        private float wetGain = 1;
        private float dryGain;
        private float gain = 1;

        public SuperPitch()
        {
            pitchShift = AddSlider("Pitch shift (ratio)", 1f, 0f, 2f);
            semitones = AddSlider("Pitch adjust (semitones)", 0f, -12f, 12f);
            octaves = AddSlider("Pitch adjust (octaves)", 0f, -4f, 4f);
            windowSize = AddSlider("Window size (ms)", 50f, 1f, MaxWindowMs);
            wetMix = AddSlider("Wet mix (dB)", 0f, -120f, 6f);
            dryMix = AddSlider("Dry mix (dB)", -120f, -120f, 6f);
            outputGain = AddSlider("Output gain (dB)", 0f, -120f, 12f);
            overlap = AddSlider("Overlap (ms)", 10f, 1f, 20f);
        }

        public override void Init()
        {
            int length = Math.Max(2, SampleRate * MaxWindowMs / 1000 + 2);
            lineLeft = new float[length];
            lineRight = new float[length];
            writeIndex = 0;
            tapDelay = 0;
            base.Init();
        }

        public override void Slider()
        {
            ratio = Math.Max(0, pitchShift.Value) * Math.Pow(2, semitones.Value / 12.0 + octaves.Value);
            windowSamples = Math.Clamp((int)(SampleRate * windowSize.Value / 1000), 2, lineLeft.Length - 2);
            // At most half a window, so one of the two taps is always at full gain.
            overlapSamples = Math.Clamp(SampleRate * overlap.Value / 1000.0, 1, windowSamples / 2.0);
            wetGain = DecibelToGain(wetMix.Value);
            dryGain = DecibelToGain(dryMix.Value);
            gain = DecibelToGain(outputGain.Value);
            if (tapDelay >= windowSamples)
            {
                tapDelay %= windowSamples;
            }
        }

        public override void Sample(ref float spl0, ref float spl1)
        {
            lineLeft[writeIndex] = spl0;
            lineRight[writeIndex] = spl1;

            // The delay shrinks when the pitch goes up and grows when it goes down.
            tapDelay += 1 - ratio;
            tapDelay %= windowSamples;
            if (tapDelay < 0)
            {
                tapDelay += windowSamples;
            }
            double secondDelay = (tapDelay + windowSamples / 2.0) % windowSamples;

            double firstGain = TapGain(tapDelay);
            double secondGain = TapGain(secondDelay);
            double total = firstGain + secondGain;

            float left = (float)((Read(lineLeft, tapDelay) * firstGain + Read(lineLeft, secondDelay) * secondGain) / total);
            float right = (float)((Read(lineRight, tapDelay) * firstGain + Read(lineRight, secondDelay) * secondGain) / total);

            writeIndex = (writeIndex + 1) % lineLeft.Length;

            spl0 = (left * wetGain + spl0 * dryGain) * gain;
            spl1 = (right * wetGain + spl1 * dryGain) * gain;
        }

        private double TapGain(double delay)
        {
            return Math.Min(1.0, Math.Min(delay, windowSamples - delay) / overlapSamples);
        }

        /// <summary>
        /// Reads the line the given number of samples behind the newest sample, interpolating
        /// between the two nearest samples.
        /// </summary>
        private float Read(float[] line, double delay)
        {
            double position = writeIndex - delay;
            if (position < 0)
            {
                position += line.Length;
            }
            int index = (int)position;
            double fraction = position - index;
            int next = (index + 1) % line.Length;
            return (float)(line[index] * (1 - fraction) + line[next] * fraction);
        }
    }
}
