/*
 * Extension methods that convert images between forms: byte arrays become WPF BitmapImages through
 * ImageHelper, and BitmapImages become GDI+ Bitmaps by encoding them to BMP in memory.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public static class ImageUtils
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImageUtils));

        public static BitmapImage GetBitmapImage(this byte[] image)
        {
            return (BitmapImage)ImageHelper.LoadImageOrDefault(image);
        }

        public static Bitmap GetBitmap(this BitmapImage image)
        {
            using (var outStream = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(outStream);
                var bitmap = new Bitmap(outStream);

                // Copying into a new Bitmap detaches the result from the memory stream, which the
                // using block disposes.
                return new Bitmap(bitmap);
            }
        }
    }
}
