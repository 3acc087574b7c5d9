/*
 * Keeps a Popup placed beside its target when the target's window moves or the target is resized.
 * Once the popup is loaded, it subscribes to the window's LocationChanged and the target's
 * SizeChanged. Each unsubscription is kept in a CompositeDisposable, which detaching disposes.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.Foundation.UI.Behaviors
{
    public class PopupFollowTargetBehavior : Behavior<Popup>
    {
        private readonly CompositeDisposable _dispose = new CompositeDisposable();

        protected override void OnAttached()
        {
            // Runs the setup at once if the popup is already loaded, because a Loaded event that
            // has already been raised will not reach this handler.
            if (AssociatedObject.IsLoaded) AssociatedObjectOnLoaded(this, new RoutedEventArgs());
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            _dispose.Dispose();
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // With no placement target or no containing window, that subscription is skipped.
            var win = Window.GetWindow(AssociatedObject.PlacementTarget);
            if (win != null)
            {
                win.LocationChanged += UpdatePopupPosition;

                _dispose.Add(Disposable.Create(() => win.LocationChanged -= UpdatePopupPosition));
            }

            var el = AssociatedObject.PlacementTarget as FrameworkElement;
            if (el != null)
            {
                el.SizeChanged += UpdatePopupPosition;
                _dispose.Add(Disposable.Create(() => el.SizeChanged -= UpdatePopupPosition));
            }
        }

        private void UpdatePopupPosition(object sender, EventArgs e)
        {
            var offset = AssociatedObject.HorizontalOffset;
            // Changing the offset and setting it back makes the popup recompute its position
            // against the target, while leaving HorizontalOffset at its old value.
            AssociatedObject.HorizontalOffset = offset + 0.01;
            AssociatedObject.HorizontalOffset = offset;
        }
    }
}
