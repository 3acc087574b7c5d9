using System;
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.Events
{
    /// <summary>
    /// Extension methods to facilitate in raising events.
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="handler">The event we're extending.</param>
        /// <param name="source">The source of event.</param>
        /// <param name="args">Event arguments</param>
        public static void Raise(this EventHandler handler, object source, EventArgs args)
        {
            // The delegate arrives as a copy of the caller's reference, so an unsubscribe on
            // another thread between the check and the call cannot make it null here.
            if (handler != null)
            {
                handler.Invoke(source, args);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <typeparam name="T">The type of event args</typeparam>
        /// <param name="handler">The event we're extending.</param>
        /// <param name="source">The source of event.</param>
        /// <param name="args">Event arguments</param>
        public static void Raise<T>(this EventHandler<T> handler, object source, T args)
            where T : EventArgs
        {
            if (handler != null)
            {
                handler.Invoke(source, args);
            }
        }

        /// <summary>
        /// Action for two parameters
        /// </summary>
        /// <typeparam name="T1">First argument</typeparam>
        /// <typeparam name="T2">Second argument</typeparam>
        /// <param name="handler">Handler to invoke</param>
        /// <param name="arg1">arg1 value to pass to handler</param>
        /// <param name="arg2">arg2 value to pass to handler</param>
        public static void Raise<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
        {
            // Same null-tolerant pattern for plain two-argument callbacks, which carry no sender.
            if (handler != null)
            {
                handler.Invoke(arg1, arg2);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="handler">The event handler extending.</param>
        /// <param name="source">The source of event.</param>
        /// <param name="args">Event arguments</param>
        public static void Raise(this PropertyChangedEventHandler handler, object source, PropertyChangedEventArgs args)
        {
            if (handler != null)
            {
                handler.Invoke(source, args);
            }
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="handler">The event handler extending.</param>
        /// <param name="source">The source of event.</param>
        /// <param name="propertyName">Name of the property.</param>
        public static void Raise(this PropertyChangedEventHandler handler, object source, string propertyName)
        {
            // Routes through the args overload so the null check lives in one place.
            handler.Raise(source, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="handler">The event handler extending.</param>
        /// <param name="source">The source of event.</param>
        public static void Raise(this PropertyChangedEventHandler handler, object source)
        {
            // An empty property name tells INotifyPropertyChanged listeners that all properties
            // changed.
            handler.Raise(source, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
