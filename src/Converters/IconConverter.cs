/*
 * Turns an image file path into a WPF BitmapFrame for binding, trying the WPF decoders first and a
 * System.Drawing icon read second, with the converter parameter giving a preferred pixel width. An
 * empty path, or failure of both attempts, yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace GameManagerTestAppCore.Converters
{
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that does not parse as an integer leaves size at 0, which means no
            // preferred width.
            int.TryParse(parameter.ToString(), out var size);
            var fileName = (string)value;
            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }

            BitmapFrame icon;
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // OnLoad reads all pixels during decoding, so the frame stays usable after the
                    // stream is disposed.
                    var decoder = BitmapDecoder.Create(fs, BitmapCreateOptions.DelayCreation, BitmapCacheOption.OnLoad);
                    // With frames 16, 32 and 48 wide, parameter "32" picks the 32 frame; "20" or a
                    // size of 0 finds no match and falls back to the widest, 48.
                    icon = decoder.Frames.FirstOrDefault(f => size != 0 && (int)f.Width == size) ?? decoder.Frames.OrderByDescending(f => f.Width).First();
                }
            }
            catch (Exception) {
                icon = null;
            }

            // Reached when the file could not be opened or decoded; the icon is converted to an
            // in-memory BMP and decoded again so the result is still a WPF frame.
            if (icon == null) {
                try {
                    using (var fileIcon = new System.Drawing.Icon(fileName))
                    using (var bmp = System.Drawing.Bitmap.FromHicon(fileIcon.Handle))
                    using (var ms = new MemoryStream())
                    {
                        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        ms.Seek(0, SeekOrigin.Begin);
                        icon = new BmpBitmapDecoder(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
                    }
                } catch(Exception) {
                    icon = null;
                }
            }
            return icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a path cannot be recovered from an image.
            throw new NotImplementedException();
        }
    }
}
