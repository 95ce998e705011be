/*
 * Collapses an element when its bound value is null and shows it otherwise.
 */
using System.Windows;

namespace Mibevex.SunWin.View;

public sealed class NullToVisibilityConverter() : NullConverter<Visibility>(Visibility.Collapsed, Visibility.Visible)
{

}
