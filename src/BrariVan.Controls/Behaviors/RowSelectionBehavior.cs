/*
 * Re-raises single mouse down and up events from the element on the first DataGridCell found
 * beneath it, so that the grid sees the click and updates its row selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public sealed class RowSelectionBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Holds the event being re-raised; it stays non-null only during that call and so blocks
        /// re-entry.
        /// </summary>
        private MouseButtonEventArgs _currentArgs;

        protected override void OnAttached()
        {
            AssociatedObject.MouseDown += OnMouseEvent;
            AssociatedObject.MouseUp += OnMouseEvent;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDown -= OnMouseEvent;
            AssociatedObject.MouseUp -= OnMouseEvent;
        }

        private void OnMouseEvent(object sender, MouseButtonEventArgs e)
        {
            var cell = FindChild<DataGridCell>(AssociatedObject);

            // The cell lies inside the associated element, so the re-raised event bubbles back
            // into this handler; the null check on _currentArgs stops that from recursing, and
            // ClickCount 1 leaves double clicks alone.
            if (_currentArgs == null && cell != null && !e.Handled && e.ClickCount == 1)
            {
                try
                {
                    // In order to trigger the selection changed.
                    // We must re-raise the event, otherwise, we cannot
                    _currentArgs = e;
                    cell.RaiseEvent(e);
                }
                finally
                {
                    // Cleared in finally so an exception during routing cannot leave the behavior
                    // blocked for later clicks.
                    _currentArgs = null;
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the object itself if it matches, otherwise the first
        /// match among its children in order, or null.
        /// </summary>
        private T FindChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj is T result)
            {
                return result;
            }

            var count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if (child != null)
                {
                    var childOfChild = FindChild<T>(child);

                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }

            return null;
        }
    }
}
