/*
 * A silence interval; End is Start plus Length, so 1.5 and 0.25 give 1.75.
 */
namespace Mibevex.Sun.Shared.Model
{
    public class SilenceArea
    {
        public double Start { get; set; }
        public double Length { get; set; }
        public double End
        {
            get
            {
                return Start + Length;
            }
        }
    }
}
