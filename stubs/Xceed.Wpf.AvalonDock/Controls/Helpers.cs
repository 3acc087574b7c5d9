// Stand-in for the docking library's small helpers (used by
// src/Xceed.Wpf.AvalonDock): clamping, the mouse position in screen pixels, conversions between a
// window's logical units and device pixels, and giving a helper window the owner of the element's
// main window.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using GarlaTro.UI.WinAPI;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal static class MathHelper
    {
        public static double MinMax(double value, double min, double max)
        {
            if (min > max)
                throw new ArgumentException("min > max");
            return value < min ? min : value > max ? max : value;
        }
    }

    internal static class Win32Helper
    {
        /// <summary>
        /// The cursor position in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            var point = WinApi.Default.GetMousePosition();
            return new Point(point.X, point.Y);
        }
    }

    internal static class WindowHelper
    {
        /// <summary>
        /// Makes the window owned by the window that holds the element, so it stays above it.
        /// </summary>
        public static void SetParentToMainWindowOf(Window window, DependencyObject element)
        {
            var owner = Window.GetWindow(element);
            if (owner != null)
            {
                window.Owner = owner;
                return;
            }

            if (PresentationSource.FromDependencyObject(element) is HwndSource source)
                new WindowInteropHelper(window).Owner = source.Handle;
        }
    }

    internal static class VisualExtensions
    {
        /// <summary>
        /// The element's point in screen logical units, measured from the element's left edge
        /// whatever its flow direction.
        /// </summary>
        public static Point PointToScreenDPIWithoutFlowDirection(this FrameworkElement element, Point point)
        {
            if (FrameworkElement.GetFlowDirection(element) == FlowDirection.RightToLeft)
                point = new Point(element.ActualWidth - point.X, point.Y);

            var screenPoint = element.PointToScreen(point);
            var source = PresentationSource.FromVisual(element);
            return source?.CompositionTarget == null ? screenPoint : source.CompositionTarget.TransformFromDevice.Transform(screenPoint);
        }

        /// <summary>
        /// The element's actual size as it shows in its root visual (with the transforms between).
        /// </summary>
        public static Size TransformActualSizeToAncestor(this FrameworkElement element)
        {
            var root = element.FindVisualTreeRoot() as Visual;
            if (root == null || ReferenceEquals(root, element))
                return new Size(element.ActualWidth, element.ActualHeight);

            var bounds = element.TransformToAncestor(root).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            return bounds.Size;
        }

        /// <summary>
        /// A point in the source's logical units turned into device pixels.
        /// </summary>
        public static Point TransformToDeviceDPI(this HwndSource source, Point point)
        {
            return source?.CompositionTarget == null ? point : source.CompositionTarget.TransformToDevice.Transform(point);
        }
    }
}
