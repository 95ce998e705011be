/*
 * WPF value converter that turns a bound number into a boolean telling whether it is at least the
 * converter parameter. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Mibevex.AudioIn.UI
{
    public class IsEqualOrGreaterThanConverter : IValueConverter
    {
        public static readonly IValueConverter Instance = new IsEqualOrGreaterThanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value.GetType();
            var val = System.Convert.ToDouble(value);
            var param = System.Convert.ToDouble(parameter);

            return val >= param;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
     }
}
