using Mibevex.Sun.CrashReport.View;
using System.Windows;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Inverts a boolean value and converts it to Visibility.Visible or Visibility.Collapsed. Supports TwoWay bindings.
    /// </summary>
    public sealed class InvertBooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        /// <summary>
        /// True maps to Collapsed and false maps to Visible.
        /// </summary>
        public InvertBooleanToVisibilityConverter() : base(Visibility.Collapsed, Visibility.Visible)
        { }
    }
}
