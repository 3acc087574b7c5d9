/*
 * Supplies the matrix that maps a WPF visual's device pixels to device-independent units, taken
 * from the composition target of its presentation source.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal static class WpfExtensions
    {
        public static Matrix GetTransformFromDeviceMatrix(this Visual visual)
        {
            Foundation.Argument.RequireNotNull(visual, "visual");

            var source = PresentationSource.FromVisual(visual);
            // A visual with no presentation source or composition target gets the identity matrix,
            // so transformed coordinates stay unchanged.
            if (source != null && source.CompositionTarget != null)
                return source.CompositionTarget.TransformFromDevice;
            else
                return Matrix.Identity;
        }
    }
}
