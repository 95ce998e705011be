namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Converts a null value to false and a non-null value to true.
    /// Supports TwoWay bindings.
    /// </summary>
    public sealed class InvertNullToBooleanConverter : NullConverter<bool>
    {
        /// <summary>
        /// A null value gives false and a non-null value gives true.
        /// </summary>
        public InvertNullToBooleanConverter() : base(false, true)
        { }
    }
}
