/*
 * Behavior that minimizes the window containing a button when that button is clicked. It
 * subscribes to Click on attach and unsubscribes on detach.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class MinimizeWindowButtonBehavior : Behavior<ButtonBase>
    {
        private Window _parentWindow;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObjectClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Click -= AssociatedObjectClick;
        }

        /// <summary>
        /// The first Window among the visual ancestors is cached once found. A null result is not
        /// cached, so the search repeats on each click until a window is found.
        /// </summary>
        private Window ParentWindow => 
            _parentWindow ?? (_parentWindow = AssociatedObject.EnumerateVisualAncestors().OfType<Window>().FirstOrDefault());

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            if (ParentWindow != null)
                if (ParentWindow.SizeToContent == SizeToContent.Manual && ParentWindow.ResizeMode == ResizeMode.CanResize)
                {
                    // For a manually sized, resizable window, the Height and Width read before
                    // minimizing are written back afterwards, so these properties hold the same
                    // size after the state change.
                    var height = ParentWindow.Height;
                    var width = ParentWindow.Width;
                    ParentWindow.WindowState = WindowState.Minimized;
                    ParentWindow.Height = height;
                    ParentWindow.Width = width;
                }
                else
                {
                    ParentWindow.WindowState = WindowState.Minimized;
                }
        }
    }
}
