/*
 * Provides an extension returning the matrix that converts device pixels to WPF device-independent
 * units for a visual, falling back to identity when the visual has no presentation source or
 * composition target.
 */
using System.Windows;
using System.Windows.Media;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal static class WpfExtensions
    {
        public static Matrix GetTransformFromDeviceMatrix(this Visual visual)
        {
            Argument.RequireNotNull(visual, nameof(visual));

            Matrix transformMatrix;

            var source = PresentationSource.FromVisual(visual);

            if (source?.CompositionTarget != null)
            {
                transformMatrix = source.CompositionTarget.TransformFromDevice;
            }
            else
            {
                transformMatrix = Matrix.Identity;
            }

            return transformMatrix;
        }
    }
}
