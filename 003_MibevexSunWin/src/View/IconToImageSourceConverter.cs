/*
 * Renders a PackIconKind as a WPF ImageSource for places that need an image instead of a PackIcon
 * control. It draws the icon's path data in white.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;

namespace Mibevex.SunWin.View;

public class IconToImageSourceConverter : IValueConverter
{
    private ImageSource GetImageSource(MaterialDesignThemes.Wpf.PackIconKind kind)
    {
        // The PackIcon is created only to read the path-markup string held in its Data for the
        // chosen kind.
        var icon = new MaterialDesignThemes.Wpf.PackIcon { Kind = kind };

        // The glyph is both filled and outlined in white, and the 1-unit pen makes it slightly
        // bolder than a plain fill.
        var path = new GeometryDrawing
        {
            Geometry = Geometry.Parse(icon.Data),
            Pen = new Pen(Brushes.White, 1),
            Brush = Brushes.White
        };
        
        var grp = new DrawingGroup();
        grp.Children.Add(path);
        return new DrawingImage { Drawing = grp };
    }
    
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;

        if (value is MaterialDesignThemes.Wpf.PackIconKind kind)
        {
            return GetImageSource(kind);
        }
        // Any value that is not a PackIconKind gives no image.
        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
