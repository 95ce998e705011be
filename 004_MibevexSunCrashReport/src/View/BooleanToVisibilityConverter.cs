/*
 * Maps true to Visible and false to Collapsed.
 */
using System.Windows;

namespace Mibevex.Sun.CrashReport.View;

public sealed class BooleanToVisibilityConverter() : BooleanConverter<Visibility>(Visibility.Visible, Visibility.Collapsed);
