/*
 * Copies the pixels of a System.Drawing Bitmap into a frozen WPF BitmapSource.
 */
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Windows.Controls.Image;

namespace Mibevex.SunWin.View;

public class BitmapToImageSourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not Bitmap source)
            return null;

        var rect = new System.Drawing.Rectangle(0, 0, source.Width, source.Height);
        // Locking as Format32bppPArgb makes GDI+ hand out premultiplied 32-bit pixels, whose byte
        // layout matches WPF's Pbgra32.
        var bitmapData = source.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        try
        {
            // The buffer size is stride times height. For example, a 100×50 image with stride 400
            // gives 20000 bytes. The pixels must be read here, before the finally block unlocks
            // them.
            var retVal = System.Windows.Media.Imaging.BitmapSource.Create(source.Width, source.Height, source.HorizontalResolution, source.VerticalResolution, PixelFormats.Pbgra32, null, bitmapData.Scan0, bitmapData.Stride * source.Height, bitmapData.Stride);
            // A frozen BitmapSource is read-only and can be used from any thread.
            retVal.Freeze();
            return retVal;
        }
        finally
        {
            // Unlocking in finally releases the bits even when Create throws.
            source.UnlockBits(bitmapData);
        }
    }

    public object ConvertBack(object? value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
