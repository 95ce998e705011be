using System.Collections.Generic;

namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// An audio effect that works one stereo sample pair at a time. The <see cref="EffectStream"/>
    /// sets SampleRate and calls Init() when the effect is added, then Sample() for every frame.
    /// </summary>
    public abstract class Effect
    {
        public List<Slider> Sliders { get; } = new List<Slider>();

        public int SampleRate { get; set; } = 44100;

        protected Slider AddSlider(string description, float defaultValue, float minimum, float maximum)
        {
            var slider = new Slider(description, defaultValue, minimum, maximum);
            Sliders.Add(slider);
            return slider;
        }

        /// <summary>
        /// Resets the effect's state for the current SampleRate and applies the sliders.
        /// </summary>
        public virtual void Init()
        {
            Slider();
        }

        /// <summary>
        /// Recomputes the values that depend on the sliders; call it after changing a slider.
        /// </summary>
        public virtual void Slider()
        {
        }

        /// <summary>
        /// Processes one frame in place; for mono input both arguments hold the same sample.
        /// </summary>
        public abstract void Sample(ref float spl0, ref float spl1);

        protected static float DecibelToGain(float decibel)
        {
            return decibel <= -120 ? 0f : (float)System.Math.Pow(10, decibel / 20.0);
        }
    }
}
