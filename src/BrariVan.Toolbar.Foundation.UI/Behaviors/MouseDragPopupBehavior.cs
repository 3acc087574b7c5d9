/*
 * Lets the user drag a Popup with the left mouse button. Button down records the pointer's screen
 * position and captures the mouse on the popup's child. Each move shifts the popup's offsets by
 * how far the pointer travelled, and button up ends the drag and releases the capture.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class MouseDragPopupBehavior : Behavior<Popup>
    {
        /// <summary>
        /// True between a left button down and the next button up; moves outside that span are
        /// ignored.
        /// </summary>
        private bool mouseDown;
        private Point oldMousePosition;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseLeftButtonDown += this.MouseLeftButtonDownHandler;
            this.AssociatedObject.MouseMove += this.MouseMoveHandler;
            this.AssociatedObject.MouseLeftButtonUp += this.MouseLeftButtonUpHandler;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseLeftButtonDown -= this.MouseLeftButtonDownHandler;
            this.AssociatedObject.MouseMove -= this.MouseMoveHandler;
            this.AssociatedObject.MouseLeftButtonUp -= this.MouseLeftButtonUpHandler;
        }

        private void MouseLeftButtonDownHandler(object s, MouseButtonEventArgs e)
        {
            this.mouseDown = true;
            // Positions are kept in screen coordinates so the delta is not skewed by the popup
            // moving under the pointer.
            this.oldMousePosition = this.AssociatedObject.PointToScreen(e.GetPosition(this.AssociatedObject));
            // Capturing on the child keeps move and button-up events arriving while the pointer is
            // outside the popup.
            this.AssociatedObject.Child.CaptureMouse();
        }

        private void MouseMoveHandler(object s, MouseEventArgs e)
        {
            if (!this.mouseDown)
            {
                return;
            }

            Point newMousePosition = this.AssociatedObject.PointToScreen(e.GetPosition(this.AssociatedObject));
            // For example, moving from (100,100) to (105,98) gives an offset of (5,-2), which
            // moves the popup 5 right and 2 up.
            Vector offset = newMousePosition - this.oldMousePosition;
            this.oldMousePosition = newMousePosition;

            this.AssociatedObject.HorizontalOffset += offset.X;
            this.AssociatedObject.VerticalOffset += offset.Y;
        }

        private void MouseLeftButtonUpHandler(object s, MouseButtonEventArgs e)
        {
            this.mouseDown = false;
            this.AssociatedObject.Child.ReleaseMouseCapture();
        }
    }
}
