/*
 * Behavior that toggles the window containing a button between normal and maximized on each click.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class RestoreWindowButtonBehavior : Behavior<ButtonBase>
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
        /// Cached after the first successful search of the visual ancestors. A missing window
        /// leaves the field null, so the search repeats on the next click.
        /// </summary>
        private Window ParentWindow => 
            _parentWindow ?? (_parentWindow = AssociatedObject.EnumerateVisualAncestors().OfType<Window>().FirstOrDefault());

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            if (ParentWindow != null)
            {
                // A minimized window matches neither branch and is left as it is.
                if (ParentWindow.WindowState == WindowState.Normal)
                {
                    ParentWindow.WindowState = WindowState.Maximized;
                }
                else if (ParentWindow.WindowState == WindowState.Maximized)
                {
                    ParentWindow.WindowState = WindowState.Normal;
                }
            }
        }
    }
}
