using System.Windows;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Converts a null value to a Visibility, i.e. null becomes Visible and !null becomes Collapsed.
    /// Supports TwoWay bindings.
    /// </summary>
    public sealed class InvertNullToVisibilityConverter : NullConverter<Visibility>
    {
        /// <summary>
        /// A null value gives Visible and a non-null value gives Collapsed.
        /// </summary>
        public InvertNullToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed)
        { }
    }
}
