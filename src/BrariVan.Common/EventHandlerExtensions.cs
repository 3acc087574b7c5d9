namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;

    /// <summary>Provides extension support for <see cref="EventHandler"/> type.</summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raise the event handler based on the specified <paramref name="sender"/>and  <paramref name="raisingMode"/>.
        /// </summary>
        /// <param name="eventHandler">The event handler instance.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="raisingMode">The raising mode.</param>
        /// <param name="dispatcher">Dispatcher instance</param>
        /// <returns><c>true</c> if the handler is not null and successfully raised</returns>
        public static bool Raise([CanBeNull] this EventHandler eventHandler, [NotNull] object sender, RaisingMode raisingMode = RaisingMode.Normal, IDispatcherFacade dispatcher = null)
        {
            // Uses the shared EventArgs.Empty instance.
            return eventHandler.Raise(sender, EventArgs.Empty, raisingMode, dispatcher);
        }

        /// <summary>
        /// Raise the event handler based on the specified <paramref name="sender"/>, <paramref name="args"/> and  <paramref name="raisingMode"/>.
        /// </summary>
        /// <typeparam name="T"><see cref="EventArgs"/> to raise the event with</typeparam>
        /// <param name="eventHandler">The event handler instance to raise for.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">Event arguments reference.</param>
        /// <param name="raisingMode">The raising mode.</param>
        /// <param name="dispatcher">Dispatcher instance</param>
        /// <returns><c>true</c> if the handler is not null and successfully raised</returns>
        public static bool Raise<T>([CanBeNull] this EventHandler eventHandler, [NotNull] object sender, T args, RaisingMode raisingMode = RaisingMode.Normal, IDispatcherFacade dispatcher = null) where T : EventArgs
        {
            // The sender is checked before the handler, so a null sender fails even when there are
            // no subscribers.
            Guard.ArgumentIsNotNull(sender, "sender");
            if (eventHandler == null)
            {
                // False means only that there are no subscribers. True means the handlers were
                // raised or dispatched, not that every handler succeeded.
                return false;
            }

            try
            {
                switch (raisingMode)
                {
                    case RaisingMode.Normal:
                        if (dispatcher != null)
                        {
                            // With a dispatcher the handler runs through Dispatch. Its exceptions
                            // reach the catch below only if Dispatch runs the handler inline.
                            dispatcher.Dispatch(() => eventHandler(sender, args), RaisingEventThreadDescription);
                        }
                        else
                        {
                            // Invoking the multicast delegate directly stops at the first handler
                            // that throws, and later handlers do not run.
                            eventHandler(sender, args);
                        }

                        break;
                    case RaisingMode.Safe:
                    case RaisingMode.SafeInverse:
                        RaiseSafely(eventHandler, sender, args, dispatcher, raisingMode);
                        break;
                    default:
                        // An unknown mode also fails in GetHandlingPolicy, so the catch below
                        // throws a new InvalidOperationException from there.
                        throw new InvalidOperationException();
                }
            }
            catch (Exception ex)
            {
                // A true result from Handle rethrows with the original stack. Normal mode uses
                // "BusinessLogicPolicy" and both safe modes use "SuppressedPolicy".
                if (ex.Handle(GetHandlingPolicy(raisingMode)))
                {
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Raise the event handler based on the specified <paramref name="sender"/>and  <paramref name="raisingMode"/>.
        /// </summary>
        /// <typeparam name="TEventArgs"><see cref="EventArgs"/> to raise the event with</typeparam>
        /// <param name="eventHandler">The event handler instance to raise for.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="raisingMode">The raising mode.</param>
        /// <param name="dispatcher">Dispatcher instance</param>
        /// <returns><c>true</c> if the handler is not null and successfully raised</returns>
        public static bool Raise<TEventArgs>([CanBeNull] this EventHandler<TEventArgs> eventHandler, [NotNull] object sender, RaisingMode raisingMode = RaisingMode.Normal, IDispatcherFacade dispatcher = null) where TEventArgs : EventArgs, new()
        {
            // A new TEventArgs is created for every raise.
            return eventHandler.Raise(sender, new TEventArgs(), raisingMode, dispatcher);
        }

        /// <summary>
        /// Raise the event handler based on the specified <paramref name="sender"/>, <paramref name="args"/> and  <paramref name="raisingMode"/>.
        /// </summary>
        /// <typeparam name="TEventArgs"><see cref="EventArgs"/> to raise the event with</typeparam>
        /// <param name="eventHandler">The event handler instance to raise for.</param>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">Event arguments reference.</param>
        /// <param name="raisingMode">The raising mode.</param>
        /// <param name="dispatcher">Dispatcher instance</param>
        /// <returns><c>true</c> if the handler is not null and successfully raised</returns>
        public static bool Raise<TEventArgs>([CanBeNull] this EventHandler<TEventArgs> eventHandler, [NotNull] object sender, TEventArgs args, RaisingMode raisingMode = RaisingMode.Normal, IDispatcherFacade dispatcher = null) where TEventArgs : EventArgs
        {
            Guard.ArgumentIsNotNull(sender, "sender");
            if (eventHandler == null)
            {
                return false;
            }

            try
            {
                switch (raisingMode)
                {
                    case RaisingMode.Normal:
                        if (dispatcher != null)
                        {
                            dispatcher.Dispatch(() => eventHandler(sender, args), RaisingEventThreadDescription);
                        }
                        else
                        {
                            eventHandler(sender, args);
                        }

                        break;
                    case RaisingMode.Safe:
                    case RaisingMode.SafeInverse:
                        RaiseSafely(eventHandler, sender, args, dispatcher, raisingMode);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
            catch (Exception ex)
            {
                if (ex.Handle(GetHandlingPolicy(raisingMode)))
                {
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Raises the event in a safe way.
        /// </summary>
        /// <typeparam name="TEventArgs">The event arguments type.</typeparam>
        /// <param name="targetEvent">The target event.</param>
        /// <param name="owner">The owner of the event.</param>
        /// <param name="args">The arguments for event.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="raisingMode">The raising mode.</param>
        private static void RaiseSafely<TEventArgs>(MulticastDelegate targetEvent, object owner, TEventArgs args, IDispatcherFacade dispatcher, RaisingMode raisingMode) where TEventArgs : EventArgs
        {
            // The invocation list is a snapshot. Handlers added or removed later, including before
            // a dispatched call runs, are not seen.
            var invocationList = targetEvent.GetInvocationList() as IEnumerable<Delegate>;

            if (raisingMode == RaisingMode.SafeInverse)
            {
                // SafeInverse calls the most recently subscribed handler first.
                invocationList = invocationList.Reverse();
            }

            // One argument array is shared by every handler call.
            var arguments = new[] { owner, args };

            if (dispatcher != null)
            {
                // The whole loop is dispatched as one action, so the handlers keep their order on
                // the dispatcher's thread.
                dispatcher.Dispatch(() => RaiseFromList(invocationList, arguments), RaisingEventThreadDescription);
            }
            else
            {
                RaiseFromList(invocationList, arguments);
            }
        }

        /// <summary>
        /// Raises the list of methods.
        /// </summary>
        /// <param name="invocationList">The invocation list.</param>
        /// <param name="arguments">The arguments list to pass with.</param>
        private static void RaiseFromList(IEnumerable<Delegate> invocationList, object[] arguments)
        {
            foreach (Delegate handler in invocationList)
            {
                try
                {
                    // Reflection wraps handler exceptions in TargetInvocationException, which is
                    // why the inner exception is unwrapped below. Each handler's failure is
                    // handled on its own, so later handlers still run unless the policy asks for a
                    // rethrow. A rethrow raises the wrapping exception, not the inner one.
                    handler.Method.Invoke(handler.Target, arguments);
                }
                catch (Exception ex)
                {
                    // Unwrap the real (inner) exception.
                    if ((ex.InnerException ?? ex).Handle("SuppressedPolicy"))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the exception handling policy based on the raising mode.
        /// </summary>
        /// <param name="raisingMode">The raising mode.</param>
        /// <returns>The exception handling policy to use for the <paramref name="raisingMode"/>.</returns>
        private static string GetHandlingPolicy(RaisingMode raisingMode)
        {
            // Normal raising maps to the business logic policy, and both safe modes map to the
            // suppressed policy.
            switch (raisingMode)
            {
                case RaisingMode.Normal:
                    return "BusinessLogicPolicy";
                case RaisingMode.Safe:
                case RaisingMode.SafeInverse:
                    return "SuppressedPolicy";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The raising event thread description.
        /// </summary>
        private const string RaisingEventThreadDescription = "Raising event";
    }
}
