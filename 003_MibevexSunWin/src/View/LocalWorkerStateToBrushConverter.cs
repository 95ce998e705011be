using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Mibevex.SunWin.Logic.LocalInference;

namespace Mibevex.SunWin.View
{
    /// <summary>
    /// Maps a <see cref="LocalWorkerState"/> to a fill colour or a background and
    /// its tonal-surface twin, for the read-only indicator dot and the contextual
    /// banner. When a banner binds <c>Background</c>, the caller passes
    /// <c>parameter</c> = "Background" so the *Light variant is returned. Pure
    /// functions of the enum — no instance state, deliberately not a Freezable.
    /// </summary>
    public sealed class LocalWorkerStateToBrushConverter : IValueConverter
    {
        // Filled hues — the indicator dot.
        private static readonly Brush Green = Freeze(new SolidColorBrush(Color.FromRgb(46, 125, 50)));     // Material 700
        /// <summary>
        /// Frozen brushes are read-only, so one static instance can be shared by every binding and
        /// used from any thread.
        /// </summary>
        private static readonly Brush Blue = Freeze(new SolidColorBrush(Color.FromRgb(21, 101, 192)));     // Material 800
        private static readonly Brush Orange = Freeze(new SolidColorBrush(Color.FromRgb(239, 108, 0)));    // Material 800
        private static readonly Brush Red = Freeze(new SolidColorBrush(Color.FromRgb(198, 40, 40)));       // Material 800
        private static readonly Brush Grey = Freeze(new SolidColorBrush(Color.FromRgb(117, 117, 117)));    // Material 600

        // Tonal surfaces — the banner background.
        private static readonly Brush GreenLight = Freeze(new SolidColorBrush(Color.FromRgb(232, 245, 233)));
        private static readonly Brush BlueLight = Freeze(new SolidColorBrush(Color.FromRgb(227, 242, 253)));
        private static readonly Brush OrangeLight = Freeze(new SolidColorBrush(Color.FromRgb(255, 243, 224)));
        private static readonly Brush RedLight = Freeze(new SolidColorBrush(Color.FromRgb(255, 235, 238)));
        private static readonly Brush GreyLight = Freeze(new SolidColorBrush(Color.FromRgb(238, 238, 238)));

        /// <summary>
        /// Freezes in place and returns the same brush, so each static field can be set up in one
        /// expression.
        /// </summary>
        private static Brush Freeze(SolidColorBrush brush)
        {
            brush.Freeze();
            return brush;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-string parameter means the filled hue; the match ignores case, so
            // "background" also selects the tonal surface.
            bool wantsBackground = string.Equals(parameter as string, "Background", StringComparison.OrdinalIgnoreCase);
            if (value is LocalWorkerState state)
            {
                // Every state has a filled hue for the dot and a matching light surface for the
                // banner, chosen by the same parameter.
                return state switch
                {
                    LocalWorkerState.Ready => wantsBackground ? GreenLight : Green,
                    LocalWorkerState.Created or LocalWorkerState.Starting => wantsBackground ? BlueLight : Blue,
                    LocalWorkerState.Degraded => wantsBackground ? OrangeLight : Orange,
                    LocalWorkerState.Unhealthy or LocalWorkerState.NotResponding or LocalWorkerState.Crashed => wantsBackground ? RedLight : Red,
                    // Disabled and anything unforeseen.
                    _ => wantsBackground ? GreyLight : Grey,
                };
            }
            // A null or non-state value falls back to grey, the same as Disabled.
            return wantsBackground ? GreyLight : Grey;
        }

        /// <summary>
        /// The binding is one-way; writing back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
