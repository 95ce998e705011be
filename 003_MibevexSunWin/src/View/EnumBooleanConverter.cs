using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// This converter converts bool to its enum parameter or back.
    /// If you check a Radiobutton it will get its enum parameter and the enum property it is bound to will
    /// be set to it by this converter.
    /// </summary>
    public class EnumBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns true when the bound enum value equals the member named by the parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;

            if (parameterString == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // An undefined value, such as a cast integer or combined flags, yields UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(value.GetType(), parameterString).Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            // Only a checked button with a parameter writes its member back.
            bool toBoolean = (bool)value;

            if (!toBoolean)
            {
                return Binding.DoNothing;
            }

            if ((parameterString == null) || !toBoolean)
            {
                try
                {
                    // Enum.Parse accepts a numeric string, so this gives the value 0 even without
                    // a member named for it. It throws if targetType is not an enum.
                    return Enum.Parse(targetType, "0");
                }
                catch (Exception)
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            return Enum.Parse(targetType, parameterString);
        }
    }
}
