/*
 * Moves keyboard focus into a popup's content each time the popup opens. The Opened handler is
 * hooked from the Loaded handler, and right away on attach when the popup is already loaded, so
 * focus follows each open once the popup is in the tree.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI.Behaviors
{
    public class KeyboardFocusOnOpenBehaviour : Behavior<Popup>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject.IsLoaded)
            {
                AssociatedObjectOnLoaded(this, new RoutedEventArgs());
            }

            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AssociatedObject.Opened += AssociatedObjectOnOpened;
        }

        private void AssociatedObjectOnOpened(object sender, System.EventArgs eventArgs)
        {
            var associatedChild = AssociatedObject.Child;
            // A popup without a child has nothing to focus, so that open is ignored.
            if (associatedChild == null)
            {
                return;
            }

            // Focus sets logical focus first; Keyboard.Focus then requests keyboard focus for the
            // same element.
            associatedChild.Focus();
            Keyboard.Focus(associatedChild);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Opened -= AssociatedObjectOnOpened;
        }
    }
}
