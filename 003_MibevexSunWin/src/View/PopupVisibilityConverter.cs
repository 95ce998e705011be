using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// 合併多個值（ItemsSource）、WindowState 到一個布林值。
    /// <para>
    /// 1. Values[0] ItemSourc 不為空
    /// 2. Values[1] WindowState != WindowState.Minimized
    /// 3. Values[2] String.Empty != Text
    /// 值回傳 True 代表 Popup 要顯示 否則 回傳False  隱藏 Popup
    /// </para>
    ///
    /// </summary>
    public class PopupVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// The popup opens only while the window is not minimized and there is either at least one
        /// item or some text.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // ItemSource、WindowState、Text
            if (values.Length != 3)
                return false;

            // MARK: WindowState
            var window_state = values[1] as WindowState?;
            // A null or non-WindowState value counts as hidden.
            var visibility_window_state = window_state.HasValue && window_state.Value != WindowState.Minimized;

            // MARK: ItemSource
            var visibility_item_source = IsListEmpty(values[0]);

            // MARK: Text
            var visibility_text_empty = (values[2] as string) is { Length: > 0 };

            // Popup.IsOpen
            return (visibility_item_source || visibility_text_empty) && visibility_window_state;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
        }

        /// <summary>
        /// Despite the name, this returns true when the sequence has at least one element; a
        /// non-enumerable or null value gives false.
        /// </summary>
        private bool IsListEmpty(object value)
        {
            if (value is System.Collections.IEnumerable enumerable)
                foreach (var x in enumerable)
                    return true;

            return false;
        }
    }
}
