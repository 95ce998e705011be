using System;

namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// Feedback delay: the output mixes the dry signal with a copy delayed by the delay time,
    /// and that copy is fed back into the line at the feedback level.
    /// </summary>
    public class Delay : Effect
    {
        private const int MaxDelayMs = 4000;

        private readonly Slider delayTime;
        private readonly Slider feedback;
        private readonly Slider wetMix;
        private readonly Slider dryMix;

        private float[] lineLeft = new float[1];
        private float[] lineRight = new float[1];
        private int position;
        private int delaySamples = 1;
        private float feedbackGain;
        private float wetGain;
        private float dryGain;

        public Delay()
        {
            delayTime = AddSlider("Delay (ms)", 300f, 1f, MaxDelayMs);
            feedback = AddSlider("Feedback (dB)", -5f, -120f, 6f);
            wetMix = AddSlider("Wet mix (dB)", -6f, -120f, 6f);
            dryMix = AddSlider("Dry mix (dB)", 0f, -120f, 6f);
        }

        public override void Init()
        {
            int length = Math.Max(1, SampleRate * MaxDelayMs / 1000);
            lineLeft = new float[length];
            lineRight = new float[length];
            position = 0;
            base.Init();
        }

        public override void Slider()
        {
            delaySamples = Math.Clamp((int)(SampleRate * delayTime.Value / 1000), 1, lineLeft.Length);
            feedbackGain = DecibelToGain(feedback.Value);
            wetGain = DecibelToGain(wetMix.Value);
            dryGain = DecibelToGain(dryMix.Value);
            if (position >= delaySamples)
            {
                position = 0;
            }
        }

        public override void Sample(ref float spl0, ref float spl1)
        {
            float delayedLeft = lineLeft[position];
            float delayedRight = lineRight[position];

            lineLeft[position] = spl0 + delayedLeft * feedbackGain;
            lineRight[position] = spl1 + delayedRight * feedbackGain;
            position = (position + 1) % delaySamples;

            spl0 = spl0 * dryGain + delayedLeft * wetGain;
            spl1 = spl1 * dryGain + delayedRight * wetGain;
        }
    }
}
