/*
 * Turns a bool into a rotation angle. True gives TrueAngle (0 by default) and false gives
 * FalseAngle (-90 by default), and ConvertBack maps an angle back to a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Converts true and false values to angles, which are provided by the
    /// TrueAngle and FalseAngle properties.
    /// </summary>
    public class BooleanToAngleConverter : IValueConverter
    {
        public double TrueAngle { get; set; } = 0;

        public double FalseAngle { get; set; } = -90;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-bool values count as false and give FalseAngle.
            bool getValue = false;
            if (value is bool)
            {
                getValue = (bool)value;
            }

            return getValue ? TrueAngle : FalseAngle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = 0;
            if (value is double)
            {
                val = (double)value;
            }
            // The match must be exact. A non-double value becomes 0, which equals the default
            // TrueAngle and so gives true.
            return val == TrueAngle;
        }
    }
}
