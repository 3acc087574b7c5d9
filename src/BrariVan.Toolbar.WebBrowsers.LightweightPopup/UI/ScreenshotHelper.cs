/*
 * Captures a native window into a frozen WPF image. The window's screen rectangle sets the bitmap
 * size, PrintWindow draws the window into a GDI+ bitmap through its device context, and the bitmap
 * is turned into a BitmapSource through an HBITMAP and then scaled. The method returns null when
 * the rectangle cannot be read or has no area.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Foundation.Native;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    /// <summary>
    /// Takes a picture of a native window (PrintWindow into a bitmap), scaled by the given factor,
    /// for views that stand in for the window once it is gone.
    /// </summary>
    internal static class ScreenshotHelper
    {
        public static ImageSource CaptureWindowScreenshot(IntPtr hwnd, double scale)
        {
            var rect = default(RECT);
            // A window with zero width or height returns null here, before new Bitmap would throw
            // on the empty size.
            if (!WindowsAPI.GetWindowRect(hwnd, ref rect) || rect.Width <= 0 || rect.Height <= 0)
                return null;

            using (var bitmap = new Bitmap(rect.Width, rect.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    IntPtr hdc = graphics.GetHdc();
                    try
                    {
                        // Flags 0 asks for the whole window, frame included, not only its client
                        // area.
                        PrintWindow(hwnd, hdc, 0);
                    }
                    finally
                    {
                        // The device context must be released before the Graphics is disposed and
                        // before the bitmap is used again.
                        graphics.ReleaseHdc(hdc);
                    }
                }

                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    var source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    var scaled = new TransformedBitmap(source, new ScaleTransform(scale, scale));
                    // Freezing lets the image be used from other threads. The scale applies to
                    // both sides, so an 800x600 window at 0.5 gives a 400x300 image.
                    scaled.Freeze();
                    return scaled;
                }
                finally
                {
                    // GetHbitmap creates a GDI object that this method owns. It is deleted here
                    // even if building the bitmap source throws.
                    DeleteObject(hBitmap);
                }
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdc, uint flags);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr handle);
    }
}
