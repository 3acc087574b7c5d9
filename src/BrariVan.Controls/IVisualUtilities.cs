namespace BrariVan.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Provides helper functions for WPF controls.
    /// </summary>
    public interface IVisualUtilities
    {
        /// <summary>
        /// Get a visual's bounds in screen pixel coordinates.
        /// </summary>
        /// <param name="targetVisual">The visual whose bounds to find.</param>
        /// <returns>The pixel bounds of the visual.</returns>
        Rect GetScreenRect(FrameworkElement targetVisual);

        /// <summary>
        /// Sorts a linear list of Windows by their position in the hierarchy; front-most windows will appear at the top of the list.
        /// </summary>
        /// <typeparam name="TWindow">The most-specific base type shared by all items in <paramref name="unsortedWindows"/>.</typeparam>
        /// <param name="unsortedWindows">A list of windows in an unknown order.</param>
        /// <returns>The sorted list of windows, with front-most windows first and back-most windows last.</returns>
        IEnumerable<TWindow> SortWindowsTopToBottom<TWindow>(IEnumerable<TWindow> unsortedWindows) where TWindow : Window;

        /// <summary>
        /// Create an image from a WPF visual by rendering its content.
        /// </summary>
        /// <param name="visual">The visual object to as an image source.</param>
        /// <param name="size">The size of the image source.</param>
        /// <returns>The newly created image source.</returns>
        byte[] GetPngImageBytesFromVisual(Visual visual, Size size);

        /// <summary>
        /// Creates an image from PNG bytes.
        /// </summary>
        /// <param name="pngBytes">The PNG bytes to convert.</param>
        /// <returns>Image source created from the raw bytes.</returns>
        BitmapSource GetImageFromPngBytes(byte[] pngBytes);

        /// <summary>
        /// Gets the image from PNG bytes.
        /// </summary>
        /// <param name="pngBytes">The PNG bytes.</param>
        /// <returns>User-safe bitmap source of the provided bytes.</returns>
        BitmapSource GetImageFromPngBytesSafe(byte[] pngBytes);

        /// <summary>
        /// Create ARGB8888 raw image from an image source.
        /// </summary>
        /// <param name="imageSource">The image source to convert to raw bytes.</param>
        /// <param name="desiredSize">The desired size in which to create the resulting bitmap.</param>
        /// <param name="dpi">Dots per logical inch.</param>
        /// <returns>A byte array of raw Argb32 pixel data.</returns>
        byte[] GetPngBytesFromImageSource(ImageSource imageSource, Size desiredSize, Point dpi);

        /// <summary>
        /// Gets all children of WPF element.
        /// </summary>
        /// <typeparam name="T"><see cref="DependencyObject"/>type.</typeparam>
        /// <param name="dependencyObject">The root <see cref="DependencyObject"/>.</param>
        /// <returns>returns all children.</returns>
        IEnumerable<T> FindVisualChildren<T>(DependencyObject dependencyObject) where T : DependencyObject;

        /// <summary>
        /// Converts an image into a grayscale one.
        /// Note: the image must have RGB32 (also known as ARGB8888) pixel format for this code to function.
        /// </summary>
        /// <param name="image">Bitmap source to convert.</param>
        /// <returns>Grayscale image, or null if there was an error.</returns>
        BitmapSource CreateGrayscaleImage(BitmapSource image);
    }
}
