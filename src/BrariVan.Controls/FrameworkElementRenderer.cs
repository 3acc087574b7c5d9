/*
 * Renders a framework element by asking it to size itself against an unbounded available size, and
 * forwards parent-visual invalidation to the Visual extension.
 */
namespace BrariVan.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using BrariVan.Common;

    public class FrameworkElementRenderer : IElementRenderer<FrameworkElement>
    {
        public void Render(FrameworkElement element)
        {
            Guard.ArgumentIsNotNull(element, "element");

            // double.MaxValue in both dimensions passes no width or height limit to the element.
            var screenSize = new Size(double.MaxValue, double.MaxValue);
            element.DefineDesiredSize(screenSize);
        }

        /// <summary>
        /// Untyped entry point: anything that is not a FrameworkElement raises
        /// NotSupportedException naming its type.
        /// </summary>
        public void Render(object element)
        {
            Guard.ArgumentIsNotNull(element, "element");
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement == null)
            {
                throw new NotSupportedException("Element with type " + element.GetType().Name + " could not be rendered with " + typeof(FrameworkElementRenderer).Name);
            }

            this.Render(frameworkElement);
        }

        public void InvalidateVisualParent(Visual visual)
        {
            visual.InvalidateVisualParent();
        }
    }
}
