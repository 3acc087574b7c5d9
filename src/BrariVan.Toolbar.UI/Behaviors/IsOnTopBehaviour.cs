/*
 * Tracks whether a popup's content sits above its placement target and publishes that as a bool
 * dependency property on the popup, so styles and triggers can react to it. The behaviour sets the
 * flag to true on attach. It then recomputes the flag each time the popup opens and each time the
 * hosting window moves. A new value is written and logged only when it differs from the last
 * computed one.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Common.Logging;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI.Behaviors
{
    public static class IsOnTop
    {
        /// <summary>
        /// Registered with Popup as owner type, so it can be set and read on any Popup; it has no
        /// metadata, so it reads false until the behaviour writes it.
        /// </summary>
        public static readonly DependencyProperty IsOnTopProperty =
            DependencyProperty.Register("IsOnTop", typeof(bool), typeof(Popup));
    }

    public class IsOnTopBehaviour : Behavior<Popup>
    {
        private static readonly ILog Log = LogManager.GetLogger<IsOnTopBehaviour>();

        private Window _window;
        /// <summary>
        /// Null until the first computation, so the first call to UpdateIsOnTop always writes the
        /// property.
        /// </summary>
        private bool? _lastValue;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SetValue(IsOnTop.IsOnTopProperty, true);
            AssociatedObject.Opened += OnOpened;

            // The window can be null here when the popup is not yet in a window's tree; the
            // popup's Opened event then drives every update on its own.
            _window = Window.GetWindow(AssociatedObject);
            if (_window != null)
            {
                _window.LocationChanged += WindowLocationChanged;
            }
        }

        private void OnOpened(object sender, EventArgs e)
        {
            UpdateIsOnTop();
        }

        private void WindowLocationChanged(object sender, EventArgs e)
        {
            UpdateIsOnTop();
        }

        private void UpdateIsOnTop()
        {
            // The child's top-left corner is mapped into the placement target's coordinates; a
            // negative Y means the content starts above the target's top edge.
            var relativePoint = AssociatedObject.Child.TranslatePoint(new Point(0.0, 0.0), AssociatedObject.PlacementTarget);
            // Example: a relative point with Y = -120 gives true (opened upward), and Y = 30 gives
            // false (opened downward).
            bool newIsOnTopValue = relativePoint.Y < 0;
            if (_lastValue != newIsOnTopValue)
            {
                _lastValue = newIsOnTopValue;
                AssociatedObject.SetValue(IsOnTop.IsOnTopProperty, newIsOnTopValue);
                Log.DebugFormat("Popup menu placement IsOnTop={0}, Relative point={1}",
                    newIsOnTopValue, relativePoint);
            }
        }

        protected override void OnDetaching()
        { 
            base.OnDetaching();

            AssociatedObject.Opened -= OnOpened;

            if (_window != null)
            {
                _window.LocationChanged -= WindowLocationChanged;
            }
        }
    }
}
