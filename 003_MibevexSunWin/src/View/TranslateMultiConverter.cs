/*
 * Multi-binding converter that looks up a localization key through LocalizeDictionary and can
 * append a value after a space. values[0] is the key. values[1] is an optional culture that
 * overrides the binding's culture, and values[2] an optional suffix. With one input or none, the
 * first value, or an empty string, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using WPFLocalizeExtension.Engine;

namespace Mibevex.SunWin.View
{
    public class TranslateMultiConverter : DependencyObject, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length > 1)
            {
                // Get localized string
                var key = values[0]?.ToString();
                
                if (key is null)
                    return DependencyProperty.UnsetValue;

                var cultureInfo = values[1] as CultureInfo ?? culture;
                var translatedString = (string)LocalizeDictionary.Instance.GetLocalizedObject(key, this, cultureInfo);

                // Append value if present
                if (values.Length > 2)
                {
                    // A third input that is null yields UnsetValue, as a null key does, instead of
                    // the translation alone.
                    if (values[2] == null)
                        return DependencyProperty.UnsetValue;

                    translatedString += $" {values[2]}";
                }

                return translatedString;
            }
            else
                // Simple pass through
                return values.Any()
                    ? values.First()
                    : "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
        }
    }
}
