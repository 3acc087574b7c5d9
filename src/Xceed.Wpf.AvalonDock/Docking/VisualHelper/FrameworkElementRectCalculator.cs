/*
 * Measures where a framework element sits, both relative to an ancestor root visual and on screen.
 * It returns null when the root has no presentation source or when a transform fails.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Common.Logging;

namespace Xceed.Wpf.AvalonDock.Docking.VisualHelper
{
    internal sealed class FrameworkElementRectCalculator : IFrameworkElementRectCalculator
    {
        private static readonly ILog Logger = LogManager.GetLogger<FrameworkElementRectCalculator>();

        #region Implementation of IFrameworkElementRectCalculator

        public FrameworkElementRect? GetFrameworkElementPosition(FrameworkElement element, Visual rootVisual)
        {
            // PointToScreen needs a presentation source, so a detached root returns null at once.
            if (PresentationSource.FromVisual(rootVisual) == null)
            {
                return null;
            }

            try
            {
                var logicalRectToRootVisual = TransformBounds(element, rootVisual);
                // Only the two corners are mapped to the screen, and a Rect built from two points
                // is normalized whatever their order.
                var physicalRectToScreen = new Rect(
                    rootVisual.PointToScreen(logicalRectToRootVisual.TopLeft),
                    rootVisual.PointToScreen(logicalRectToRootVisual.BottomRight));

                return new FrameworkElementRect(logicalRectToRootVisual, physicalRectToScreen);
            }
            catch (Exception exception)
            {
                // TransformToAncestor throws when rootVisual isn't an ancestor of the element.
                // That failure and any other one become a warning and a null result.
                Logger.Warn("Exception on docking.", exception);
                return null;
            }
        }

        #endregion

        private Rect TransformBounds(FrameworkElement element, Visual ancestor)
        {
            // Uses ActualWidth and ActualHeight, so an element that hasn't been laid out yet
            // yields a zero-sized rectangle at its origin.
            return element.TransformToAncestor(ancestor).TransformBounds(new Rect(0d, 0d, element.ActualWidth, element.ActualHeight));
        }
    }
}
