/*
 * Turns whether a bound value is null into one of two configured values of type T, for both single
 * and multi bindings. The multi form returns NotNullValue at the first input whose single
 * conversion equals it. Otherwise, including for an empty input array, it returns NullValue.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mibevex.SunWin.View;

public class NullConverter<T> : IValueConverter, IMultiValueConverter
{
    public NullConverter(T nullValue, T notNullValue)
    {
        NullValue = nullValue;
        NotNullValue = notNullValue;
    }

    public T NullValue { get; set; }

    public T NotNullValue { get; set; }

    #region IValueConverter 成員
    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value == null ? NullValue : NotNullValue;
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Back-conversion gives a bool, true only when the target value is a T equal to NullValue.
        // For example, Collapsed gives true under the visibility subclass.
        return value is T typedValue && EqualityComparer<T>.Default.Equals(typedValue, NullValue);
    }
    #endregion

    #region IMultiValueConverter 成員
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        foreach (var item in values)
        {
            var result = this.Convert(item, targetType, parameter, culture);
            if (NotNullValue != null && NotNullValue.Equals(result))
            {
                return NotNullValue;
            }
        }

        return NullValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
    }
    #endregion
}
