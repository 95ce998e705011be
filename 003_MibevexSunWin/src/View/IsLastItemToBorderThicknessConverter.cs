/*
 * Gives each item of an ItemsControl a 2-unit bottom border, except the last, which gets none, so
 * borders act as separators.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Mibevex.SunWin.View;

public sealed class IsLastItemToBorderThicknessConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length == 2 && values[0] is ItemsControl itemsControl && values[1] is object item)
        {
            // With 3 items, the third has index 2, which equals Count - 1, so it gets zero
            // thickness. IndexOf finds the first match, so when one object appears twice its later
            // copy keeps the border.
            return itemsControl.Items.IndexOf(item) == itemsControl.Items.Count - 1
                       ? new System.Windows.Thickness(0)
                       : new System.Windows.Thickness(0, 0, 0, 2);
        }

        // Unexpected inputs fall back to the bordered thickness.
        return new System.Windows.Thickness(0, 0, 0, 2);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // ConvertBack returns one UnsetValue for each target, so no source is updated.
        return Enumerable.Repeat((object)System.Windows.DependencyProperty.UnsetValue, targetTypes.Length)
            .ToArray();
    }
}
