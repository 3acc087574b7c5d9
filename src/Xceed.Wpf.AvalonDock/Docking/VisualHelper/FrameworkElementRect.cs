/*
 * An immutable pair of rectangles for one element: its bounds in the root visual's logical
 * coordinates, and the same bounds in screen device pixels.
 */
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Docking.VisualHelper
{
    public struct FrameworkElementRect
    {
        private readonly Rect _logicalRectToRootVisual;
        private readonly Rect _physicalRectToScreen;

        public FrameworkElementRect(Rect logicalRectToRootVisual, Rect physicalRectToScreen)
        {
            _logicalRectToRootVisual = logicalRectToRootVisual;
            _physicalRectToScreen = physicalRectToScreen;
        }

        public Rect LogicalRectToRootVisual => _logicalRectToRootVisual;

        public Rect PhysicalRectToScreen => _physicalRectToScreen;
    }
}
