/*
 * Closes a popup when Escape is pressed inside it, when its hosting window loses activation, or
 * when that window moves, and stops left mouse presses on the popup from bubbling further.
 * Handlers are hooked on Loaded, or right away when the popup is already loaded. The cached window
 * doubles as a marker that hooking is done. Detaching removes the popup and window subscriptions
 * and the Loaded handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI.Behaviors
{
    public class PopupAutoCloseBehaviour : Behavior<Popup>
    {
        private Window _window;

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
            // Loaded can fire again when the popup re-enters the visual tree; a cached window
            // means the handlers are already attached, so they are not added twice.
            if (_window != null)
            {
                return;
            }

            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.PreviewKeyUp += AssociatedObjectOnPreviewKeyUp;

            _window = Window.GetWindow(AssociatedObject);
            _window.Deactivated += WindowOnDeactivated;
            _window.LocationChanged += WindowOnLocationChanged;
        }

        /// <summary>
        /// PreviewKeyUp tunnels, so Escape reaches this handler before the popup's children;
        /// marking it handled stops further processing of that key.
        /// </summary>
        private void AssociatedObjectOnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Escape)
            {
                AssociatedObject.IsOpen = false;
                keyEventArgs.Handled = true;
            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled keeps it from bubbling past the popup to its ancestors.
            e.Handled = true;
        }

        /// <summary>
        /// A WPF popup keeps its screen position when its window moves, so it is closed instead of
        /// being left apart from its target.
        /// </summary>
        private void WindowOnLocationChanged(object sender, System.EventArgs e)
        {
            AssociatedObject.IsOpen = false;
        }

        private void WindowOnDeactivated(object sender, System.EventArgs e)
        {
            AssociatedObject.IsOpen = false;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.PreviewKeyUp -= AssociatedObjectOnPreviewKeyUp;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            _window.Deactivated -= WindowOnDeactivated;
            _window.LocationChanged -= WindowOnLocationChanged;
        }
    }
}
