/*
 * Computes an element's rectangle relative to a root visual. It returns null when no rectangle can
 * be given.
 */
#nullable enable
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Docking.VisualHelper
{
    internal interface IFrameworkElementRectCalculator
    {
        FrameworkElementRect? GetFrameworkElementPosition(FrameworkElement element, Visual rootVisual);
    }
}
