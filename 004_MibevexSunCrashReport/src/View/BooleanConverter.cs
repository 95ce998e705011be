/*
 * A generic WPF value converter that maps a bool to one of two configured values. ConvertBack
 * returns true only for a value equal to True.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Mibevex.Sun.CrashReport.View;

public class BooleanConverter<T> : IValueConverter
{
    public BooleanConverter(T trueValue, T falseValue)
    {
        True = trueValue;
        False = falseValue;
    }

    public T True { get; set; }
    public T False { get; set; }

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and non-bool inputs fall through to False.
        return value is bool && (bool)value ? True : False;
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any value that is not a T, or not equal to True, converts back to false.
        return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
    }
}
