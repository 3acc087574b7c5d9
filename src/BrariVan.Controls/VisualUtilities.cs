using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Controls
{
    /// <summary>
    /// This implementation provides access to the visual tree identifying all visual elements
    /// for use in this application scope.
    /// </summary>
    public class VisualUtilities : IVisualUtilities
    {
        /// <summary>
        /// Storage for an empty fallback image, if application icons cannot be loaded.
        /// </summary>
        private volatile BitmapSource _emptyImage;

        /// <inheritdoc/>
        public Rect GetScreenRect(FrameworkElement targetVisual)
        {
            Guard.ArgumentIsNotNull(targetVisual, "targetVisual");

            // Delegates this job to the ViewUtilities class.
            return ViewUtilities.GetScreenRect(targetVisual);
        }

        /// <inheritdoc/>
        public IEnumerable<TWindow> SortWindowsTopToBottom<TWindow>(IEnumerable<TWindow> unsortedWindows)
            where TWindow : Window
        {
            Guard.ArgumentIsNotNull(unsortedWindows, "unsortedWindows");

            // Delegates this job to the WinApi helper.
            return WinApi.SortWindowsTopToBottom(unsortedWindows);
        }

        /// <inheritdoc/>
        public byte[] GetPngImageBytesFromVisual(Visual visual, Size size)
        {
            Guard.ArgumentIsNotNull(visual, "visual");

            // Reference window can not be null.
            var window = ViewUtilities.GetWindow(visual);
            // With no window there is nothing to capture, so the caller gets an empty array rather
            // than an exception.
            if (window == null)
            {
                return new byte[0];
            }

            // Capture a screenshot of either the window or only the visual depending on window state 
            var screenshot = window.WindowState != WindowState.Minimized ?
                CaptureWindowScreenshot(window, size) : 
                CaptureVisualScreenshot(visual, size);

            // A minimized window cannot be captured through its handle, so in that case only the
            // visual is rendered. Otherwise the whole window is captured, not just the visual, and
            // then scaled to the size. A failed capture gives an empty array.
            if (screenshot == null)
            {
                return new byte[0];
            }

            // Only one frame is encoded. ToArray copies the bytes out before the stream is
            // disposed.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(screenshot));
            using (var memoryStream = new System.IO.MemoryStream())
            {
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <inheritdoc/>
        /// <remarks>
        /// This implementation returns clone of image each time.
        /// </remarks>
        public BitmapSource GetImageFromPngBytes(byte[] pngBytes)
        {
            // Null or empty input returns the shared empty image.
            if (pngBytes == null || pngBytes.Length == 0)
            {
                return GetEmptyImage();
            }

            using (var stream = new System.IO.MemoryStream(pngBytes))
            {
                // Create deep copy of bitmap and fully load it into a referenced memory stream file
                var bitmap = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                // OnLoad reads all pixels during decoding, so the stream can be disposed on
                // return. Freezing lets the bitmap cross threads. Only the first frame is used.
                bitmap.Freeze();
                return bitmap;
            }
        }

        public BitmapSource GetImageFromPngBytesSafe(byte[] pngBytes)
        {
            // Same empty-input rule as GetImageFromPngBytes.
            if (pngBytes == null || pngBytes.Length == 0)
            {
                return GetEmptyImage();
            }


            // This step returns a file only image which requires a file stream to stay
            // referenced to avoid UX blockages or unresponsive application
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = new System.IO.MemoryStream(pngBytes);
            bitmap.EndInit();
            // Freezing makes the image usable from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        /// <inheritdoc/>
        public byte[] GetPngBytesFromImageSource(ImageSource imageSource, Size desiredSize, Point dpi)
        {
            // Icon frames are picked by size. Other sources pass through unchanged, and a null
            // source renders as a blank image.
            var sizedImage = CoerceImageSource(imageSource, desiredSize);

            // Wrap icon in image
            var image = new Image
                {
                    MinWidth = desiredSize.Width,
                    MinHeight = desiredSize.Height,
                    Width = desiredSize.Width,
                    Height = desiredSize.Height,
                    Stretch = Stretch.Uniform,
                    Source = sizedImage
                };

            // The Image is not in any visual tree, so layout is forced here. Without Measure and
            // Arrange it has zero size and renders nothing.
            image.Measure(new Size(desiredSize.Width, desiredSize.Height));
            image.Arrange(new Rect(new Size(desiredSize.Width, desiredSize.Height)));

            // Render image into bitmap and export png
            var renderTargetBitmap = new RenderTargetBitmap((int)desiredSize.Width, (int)desiredSize.Height, dpi.X, dpi.Y, PixelFormats.Default);
            // The pixel size is the desired size truncated to int, e.g. 31.7 gives 31.
            renderTargetBitmap.Render(image);

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

            using (var memoryStream = new System.IO.MemoryStream())
            {
                encoder.Save(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <inheritdoc/>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            // The walk is depth-first and pre-order: a match is yielded before its descendants,
            // and matching elements are still searched below. The start object is not included,
            // and null yields nothing. Results are produced lazily, so the tree is read during
            // enumeration.
            if (dependencyObject != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
                {
                    var child = VisualTreeHelper.GetChild(dependencyObject, i);

                    if (child != null)
                    {
                        var childTyped = child as T;
                        if (childTyped != null)
                        {
                            yield return childTyped;
                        }

                        foreach (var grandChild in FindVisualChildren<T>(child))
                        {
                            yield return grandChild;
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        public BitmapSource CreateGrayscaleImage(BitmapSource image)
        {
            // Null in, null out.
            if (image == null)
            {
                return null;
            }

            var grayImage = new FormatConvertedBitmap();
            grayImage.BeginInit();
            grayImage.Source = image;
            // Gray32Float has no alpha channel, so transparency is not kept.
            grayImage.DestinationFormat = PixelFormats.Gray32Float;
            grayImage.EndInit();
            grayImage.Freeze();

            return grayImage;
        }

        #region // ************************** HELPER METHODS **************************

        private static BitmapSource ScaleImage(BitmapSource source, Size size)
        {
            // The factors are per axis, e.g. 800x600 to 200x150 gives 0.25 on both axes. Differing
            // ratios distort the image.
            var scaleTransform = new ScaleTransform(size.Width / source.Width, size.Height / source.Height);
            var transformedBitmap = new TransformedBitmap(source, scaleTransform);
            transformedBitmap.Freeze();
            return transformedBitmap;
        }

        /// <summary>
        /// Gets the correct bitmap from an image source, trying to match with the desired size.
        /// </summary>
        /// <param name="imageSource">The desired image source.</param>
        /// <param name="desiredSize">The desired size of the bitmap.</param>
        /// <returns>The sized image source.</returns>
        private static ImageSource CoerceImageSource(ImageSource imageSource, Size desiredSize)
        {
            // Only frames decoded by an icon decoder have size variants to choose from. Anything
            // else is returned as given.
            var frame = imageSource as BitmapFrame;
            if (frame == null)
            {
                return imageSource;
            }

            var decoder = frame.Decoder as IconBitmapDecoder;
            if (decoder == null)
            {
                return imageSource;
            }

            // An exact size match comes first, otherwise the first frame. Example: an icon with
            // 16, 32 and 48 frames gives the 32 frame when 32x32 is requested, and the first frame
            // for 24x24.
            return decoder.Frames.FirstOrDefault(f => f.Width.IsCloseTo(desiredSize.Width) && f.Height.IsCloseTo(desiredSize.Height)) ??
                decoder.Frames.First();
        }

        /// <summary>
        /// Captures window screenshot and does scaling if needed.
        /// </summary>
        /// <param name="window">Window instance.</param>
        /// <param name="size">Desired screenshot size.</param>
        /// <returns>Window screenshot as bitmap.</returns>
        private static BitmapSource CaptureWindowScreenshot(Window window, Size size)
        {
            var screenshot = CaptureWindowScreenshot(window);
            if (screenshot == null)
            {
                return null;
            }

            return ScaleImage(screenshot, size);
        }

        /// <summary>
        /// Captures window screenshot.
        /// Only a visible window can be captured.
        /// </summary>
        /// <param name="window">Window instance.</param>
        /// <returns>Window screenshot as <see cref="BitmapSource"/>.</returns>
        private static BitmapSource CaptureWindowScreenshot(Window window)
        {
            var interopHelper = new WindowInteropHelper(window);
            // EnsureHandle creates the native window handle if it does not exist yet. The capture
            // handle is disposed when this block exits.
            using (var screenshotHandle = WinApi.Default.CaptureWindowScreenshot(interopHelper.EnsureHandle()))
            {
                // An invalid handle means the capture failed; callers turn null into an empty
                // result.
                if (screenshotHandle.IsInvalid)
                {
                    return null;
                }

                return Imaging.CreateBitmapSourceFromHBitmap(screenshotHandle.DangerousGetHandle(), IntPtr.Zero, Int32Rect.Empty,
                                                             BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Draws and scales <see cref="Visual"/> to bitmap.
        /// </summary>
        /// <remarks>
        /// This is fallback method which uses <see cref="DrawingContext"/>, because the <see cref="CaptureWindowScreenshot(Window)"/>
        /// doesn't work for a <see cref="Visual"/> which is in minimized window. In fact, it doesn't work for minimized window.
        /// </remarks>
        /// <param name="visual">Image source.</param>
        /// <param name="size">Scaled image size.</param>
        /// <returns>Scaled image.</returns>
        private static BitmapSource CaptureVisualScreenshot(Visual visual, Size size)
        {
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                // Caveat: Scaling can cause blurring via a "disadvantageous" interpolation mode
                var visualBrush = new VisualBrush(visual);
                // The VisualBrush stretches the visual to fill the target rectangle, so the aspect
                // ratio follows the size.
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), size));
            }

            // Start from 96 DPI and scale by the device transform, e.g. 150% display scaling gives
            // 144. Without a presentation source, 96 is kept.
            var dpiX = 96.0;
            var dpiY = 96.0;
            var source = PresentationSource.FromVisual(visual);
            if (source != null && source.CompositionTarget != null)
            {
                dpiX *= source.CompositionTarget.TransformToDevice.M11;
                dpiY *= source.CompositionTarget.TransformToDevice.M22;
            }

            // Just scaling here will also cause blurring, so draw this visual with DPI related size values.
            var renderTargetBitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * dpiX / 96.0),
                                                            (int)Math.Ceiling(size.Height * dpiY / 96.0), dpiX, dpiY, PixelFormats.Pbgra32);

            renderTargetBitmap.Render(drawingVisual);
            return renderTargetBitmap;
        }

        /// <summary>
        /// Lazily loads and returns a shared instance to an empty image which is used if no
        /// real application icon can be loaded.
        /// </summary>
        /// <returns>An empty, colorless 2x2 pixel image.</returns>
        private BitmapSource GetEmptyImage()
        {
            // Concurrent first calls may each create an image; the last write wins and all of them
            // are equivalent. Freezing lets the shared instance be used from any thread.
            if (_emptyImage == null)
            {
                // Every pixel is index 0, which is the transparent palette entry. The stride is 1
                // byte per row, so the 2 rows use 2 of the 4 bytes.
                _emptyImage = BitmapSource.Create(2, 2, 96, 96, PixelFormats.Indexed1, new BitmapPalette(new List<System.Windows.Media.Color>
                    {
                        Colors.Transparent
                    }), new byte[4], 1);

                _emptyImage.Freeze();
            }

            return _emptyImage;
        }

        #endregion
    }
}
