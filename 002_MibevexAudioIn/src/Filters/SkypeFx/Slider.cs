namespace Mibevex.AudioIn.Filters.SkypeFx
{
    /// <summary>
    /// One adjustable parameter of an <see cref="Effect"/>. After changing Value, call the
    /// effect's Slider() so it recomputes what depends on it.
    /// </summary>
    public class Slider
    {
        public string Description { get; }
        public float Minimum { get; }
        public float Maximum { get; }
        public float Value { get; set; }

        public Slider(string description, float defaultValue, float minimum, float maximum)
        {
            Description = description;
            Value = defaultValue;
            Minimum = minimum;
            Maximum = maximum;
        }
    }
}
