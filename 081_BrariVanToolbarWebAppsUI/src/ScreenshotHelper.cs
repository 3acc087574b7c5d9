namespace BrariVan.Toolbar.WebApps.UI
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GarlaTro.UI.WinAPI;

    /// <summary>
    /// Takes a picture of a native window (the browser a web app window hosts), scaled down.
    /// </summary>
    internal static class ScreenshotHelper
    {
        /// <summary>
        /// Null when the window cannot be captured. The picture is frozen, so any thread may show it.
        /// </summary>
        public static ImageSource CaptureWindowScreenshot(IntPtr windowHandle, double scale)
        {
            using (var screenshotHandle = WindowsApi.Default.CaptureWindowScreenshot(windowHandle))
            {
                if (screenshotHandle.IsInvalid)
                {
                    return null;
                }

                var screenshot = Imaging.CreateBitmapSourceFromHBitmap(screenshotHandle.DangerousGetHandle(), IntPtr.Zero, Int32Rect.Empty,
                                                                       BitmapSizeOptions.FromEmptyOptions());
                var scaled = new TransformedBitmap(screenshot, new ScaleTransform(scale, scale));
                scaled.Freeze();
                return scaled;
            }
        }
    }
}
