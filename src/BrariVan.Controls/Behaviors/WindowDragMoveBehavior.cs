using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using GarlaTro.UI.Utility;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Make a window dragable based on a element
    /// </summary>
    public class WindowDragMoveBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// When attached to a UIElement
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectMouseLeftButtonDown;
        }

        /// <summary>
        /// When detached
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectMouseLeftButtonDown;
        }

        private void AssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Window.DragMove throws unless the left button is currently pressed.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // If no window is found, the click does nothing.
            var window = ViewUtilities.GetWindow(AssociatedObject);
            
            window?.DragMove();
        }
    }
}
