/*
 * Immutable holder for a gain and two coefficients, b0 and b1; all three are set only by the
 * constructor and can be read by anyone.
 */
namespace Mibevex.AudioIn.Silence_Detection
{
    public class FilterCoefficients
    {
        public double gain { get; private set; }
        public double b0 { get; private set; }
        public double b1 { get; private set; }

        public FilterCoefficients(double gain, double b0, double b1)
        {
            this.gain = gain;
            this.b0 = b0;
            this.b1 = b1;
        }
    }
}
