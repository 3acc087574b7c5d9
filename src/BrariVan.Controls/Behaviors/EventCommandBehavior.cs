/*
 * Runs CallCommand from the base behavior each time the routed event named by Event reaches the
 * element.
 */
using System.Windows;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Links an Event on the attached element to a command.
    /// </summary>
    public class EventCommandBehavior : CommandBehavior<UIElement> {

        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(RoutedEvent), typeof(EventCommandBehavior));

        public RoutedEvent Event {
            get { return (RoutedEvent)GetValue(EventProperty); }
            set { SetValue(EventProperty, value); }
        }

        protected override void OnAttached() {
            // Event is read once on attach. With no event, nothing is hooked, and later changes to
            // Event do not move the handler.
            var theEvent = Event;
            if (theEvent != null) {
                AssociatedObject.AddHandler(theEvent, new RoutedEventHandler(OnEvent));
            }
        }

        protected override void OnDetaching() {
            var theEvent = Event;
            if (theEvent != null) {
                // A new delegate for the same method and instance equals the one added, so removal
                // finds it.
                AssociatedObject.RemoveHandler(theEvent, new RoutedEventHandler(OnEvent));
            }
        }

        private void OnEvent(object sender, RoutedEventArgs args) {
            CallCommand();
        }
    }
}
