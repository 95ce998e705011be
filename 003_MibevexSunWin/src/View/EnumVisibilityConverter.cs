/*
 * Shows an element only when the bound enum value equals a name given in ConverterParameter.
 * Several names can be given, separated by '|'.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Mibevex.SunWin.View
{
    public class EnumVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Null or non-enum values collapse the element, while a missing parameter or an
            // undefined value gives UnsetValue.
            if (value == null || !value.GetType().IsEnum)
                return Visibility.Collapsed;

            // Enum.IsDefined is false for values outside the declared members, for example a
            // combination of flags.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            if (parameterString.Contains("|"))
            {
                // For a parameter such as "Text|Wait", the element is visible when the value is
                // Text or Wait, and collapsed otherwise.
                var valueList = parameterString.Split('|');
                foreach (var possibleValue in valueList)
                {
                    var parameterValue = Enum.Parse(value.GetType(), possibleValue);
                    if (parameterValue.Equals(value))
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }

            var parameterValue2 = Enum.Parse(value.GetType(), parameterString);
            return parameterValue2.Equals(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: returning UnsetValue leaves the binding source unchanged.
            return DependencyProperty.UnsetValue;
        }
    }
}
