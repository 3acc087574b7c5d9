/*
 * Lets its child measure against the full available space while reporting zero desired size, so
 * the layout reserves no room; arrange then gives the child the full final bounds.
 */
namespace BrariVan.Controls.Decorators
{
    using System.Windows;
    using System.Windows.Controls;

    public class NoSizeDecorator : Decorator
    {
        protected override Size MeasureOverride(Size constraint)
        {
            this.Child?.Measure(constraint);
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            this.Child?.Arrange(new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height));
            return arrangeBounds;
        }
    }
}
