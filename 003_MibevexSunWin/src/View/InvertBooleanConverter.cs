using Mibevex.Sun.CrashReport.View;
namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Inverts a boolean value. Supports TwoWay bindings.
    /// </summary>
    public sealed class InvertBooleanConverter : BooleanConverter<bool>
    {
        /// <summary>
        /// True maps to false and false maps to true.
        /// </summary>
        public InvertBooleanConverter() : base(false, true)
        { }
    }
}
