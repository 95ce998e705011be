/*
 * Turns true into Visible and false into Collapsed through BooleanConverter.
 */
using Mibevex.Sun.CrashReport.View;
using System.Windows;

namespace Mibevex.SunWin.View
{
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed)
        { }
    }
}
