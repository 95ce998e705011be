/*
 * Turns each ActionType value into a Material Design PackIconKind for display. The conversion
 * works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Mibevex.Sun.Shared.SpeechCommands;
using MaterialDesignThemes.Wpf;

namespace Mibevex.SunWin.View;

public class ActionTypeToIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Text:
                    return PackIconKind.TextBox;

                case ActionType.Keypress:
                    return PackIconKind.Keyboard;

                case ActionType.Shortcut:
                    return PackIconKind.KeyboardSettings;

                case ActionType.MouseMove:
                    return PackIconKind.MouseMoveDown;

                case ActionType.Mousepress:
                    return PackIconKind.Mouse;

                case ActionType.MouseScroll:
                    return PackIconKind.ArrowUpDown;

                case ActionType.Wait:
                    return PackIconKind.Timer;

                case ActionType.Run:
                    return PackIconKind.CodeJson;

                case ActionType.ExecuteCommand:
                    return PackIconKind.AlertBox;
            }
        }

        // A non-ActionType value, or an ActionType not listed above, gives UnsetValue, so the
        // binding falls back to its FallbackValue or the target's default.
        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Returning UnsetValue instead of throwing makes a two-way binding leave its source
        // unchanged.
        return DependencyProperty.UnsetValue;
    }
}
