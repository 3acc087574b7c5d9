/*
 * Marks a chosen routed event as handled when it reaches the associated element. Handlers further
 * along the route that don't ask for handled events are then skipped.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace BrariVan.Controls.Behaviors
{
    public class SwallowEventBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.Register("Event", typeof(RoutedEvent), typeof(SwallowEventBehavior));

        public RoutedEvent Event
        {
            get { return (RoutedEvent)GetValue(EventProperty); }
            set { SetValue(EventProperty, value); }
        }

        /// <summary>
        /// Event is read once here, so changing it after attaching doesn't move the handler.
        /// OnDetaching removes the handler using whatever Event holds at that time.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            _handlerDelegate = HandleEvent;
            AssociatedObject.AddHandler(Event, _handlerDelegate);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (_handlerDelegate != null)
            {
                AssociatedObject.RemoveHandler(Event, _handlerDelegate);
            }
        }

        private void HandleEvent(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private RoutedEventHandler _handlerDelegate;
    }
}
