using System;
using GarlaTro.UI.Commands;
using BrariVan.Common;

namespace GarlaTro.UI.Commands
{
    /// <summary>
    /// Provides extension methods for the <see cref="EventHandler"/>.
    /// </summary>
    internal static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event, if it has any listeners.
        /// </summary>
        /// <param name="eventHandler">The event to raise</param>
        /// <param name="sender">The sender of the event.</param>
        /// <returns>True if the event has been raised, false otherwise.</returns>
        public static bool Raise(this EventHandler eventHandler, object sender)
        {
            // Same rules as the overload below, with EventArgs.Empty as the arguments.
            return eventHandler.Raise(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the event, if it has any listeners.
        /// </summary>
        /// <param name="eventHandler">The event to raise</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="arguments">The event arguments for the event.</param>
        /// <returns>True if the event has been raised, false otherwise.</returns>
        public static bool Raise<T>(this EventHandler eventHandler, object sender, T arguments)
            where T : EventArgs
        {
            // The sender is checked before the listener test, so a null sender is rejected even
            // when nobody is subscribed.
            Guard.ArgumentIsNotNull(sender, "sender");

            if (eventHandler == null)
            {
                return false;
            }

            // An exception thrown by a listener propagates to the caller.
            eventHandler(sender, arguments);

            return true;
        }
    }
}
