/*
 * Bases two converters on BooleanConverter; the visibility one gives Collapsed for true and
 * Visible for false.
 */
using System.Windows;

namespace Mibevex.Sun.CrashReport.View;

public sealed class InvertBooleanConverter() : BooleanConverter<bool>(false, true)
{
}

public sealed class InvertBooleanToVisibilityConverter()
	: BooleanConverter<Visibility>(trueValue: Visibility.Collapsed,
									  falseValue: Visibility.Visible);
