/*
 * Splits a shortcut string at " + " separators into an array of trimmed key names. Input that is
 * not a string, or is empty or whitespace, gives an empty array.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Splits a compiled shortcut string like "Ctrl + Shift + F5" into ["Ctrl", "Shift", "F5"]
    /// </summary>
    public sealed class ShortcutKeysConverter : IValueConverter
    {
        private const string Separator = " + ";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string str || string.IsNullOrWhiteSpace(str))
                return Array.Empty<string>();

            // A separator at either end, as in "Ctrl + ", leaves an empty piece that is dropped.
            return str.Split(Separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
