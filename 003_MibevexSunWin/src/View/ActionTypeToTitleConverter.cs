/*
 * Multi-binding converter that reads only values[0], maps it through GetResourceKey to a resource
 * key and returns the localized title from Localize.Value. The conversion itself ignores any
 * further bound values. Every failure path returns an empty string, never null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Mibevex.Sun.Shared.SpeechCommands;
using Mibevex.SunWin.Logic.Service;

namespace Mibevex.SunWin.View;

public class ActionTypeToTitleConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // An empty values array gives a null key, and the method returns "".
        var resourceKey = values.Length > 0 ? GetResourceKey(values[0]) : null;
        if (resourceKey == null)
            return "";
        
        var title = Localize.Value<string>(resourceKey);
        // A null result from the lookup becomes "", so the target never receives null.
        return title ?? "";
    }

    /// <summary>
    /// Each key names the title resource of the matching action view.
    /// </summary>
    private static string? GetResourceKey(object value)
    {
        // The `as ActionType?` cast gives null for null or for any other type, and the method then
        // ends at `return null`.
        var actionType = value as ActionType?;
        if (actionType != null)
        {
            switch (actionType)
            {
                case ActionType.Text:
                    return "SpeechCommandActionTextView.Title";

                case ActionType.Keypress:
                    return "SpeechCommandActionKeypressView.Title";

                case ActionType.Shortcut:
                    return "SpeechCommandActionShortcutView.Title";

                case ActionType.MouseMove:
                    return "SpeechCommandActionMouseMoveView.Title";

                case ActionType.Mousepress:
                    return "SpeechCommandActionMousepressView.Title";

                case ActionType.MouseScroll:
                    return "SpeechCommandActionMouseScrollView.Title";

                case ActionType.Wait:
                    return "SpeechCommandActionWaitView.Title";

                case ActionType.Run:
                    return "SpeechCommandActionRunView.Title";

                case ActionType.ExecuteCommand:
                    return "SpeechCommandActionExecuteCommandView.Title";
            }
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // ConvertBack throws, so this converter supports one-way multi-bindings only.
        throw new NotSupportedException();
    }
}
