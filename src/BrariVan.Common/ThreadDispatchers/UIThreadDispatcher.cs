using System;
using System.Windows;
using System.Windows.Threading;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Dispatches any action for invoke in UI thread. Depending on internal flag,
    /// all call to invoke can be enqueued or call to invoke in this thread will invoke the action at once.
    /// </summary>
    internal sealed class UIThreadDispatcher : IDispatcherFacade
    {
        private readonly DispatcherPriority _dispatcherPriority;
        private readonly Boolean _alwaysEnqueue;

        /// <summary>
        /// The cached dispatcher to use for subsequent calls when there is no application instance.
        /// </summary>
        private Dispatcher _cachedDispatcher;

        /// <summary>
        /// Creates the UI thread dispatcher.
        /// </summary>
        /// <param name="dispatcherPriority">Dispatcher priority.</param>
        public UIThreadDispatcher(DispatcherPriority dispatcherPriority)
            : this(dispatcherPriority, false)
        { }

        /// <summary>
        /// Creates the UI thread dispatcher.
        /// </summary>
        /// <param name="dispatcherPriority">Dispatcher priority.</param>
        /// <param name="alwaysEnqueue">The flag indicating whether the actions to be invoked must always be enqueued.</param>
        public UIThreadDispatcher(DispatcherPriority dispatcherPriority, Boolean alwaysEnqueue)
        {
            _dispatcherPriority = dispatcherPriority;
            _alwaysEnqueue = alwaysEnqueue;
        }

        /// <summary>
        /// Dispatches the action in a UI thread. When <see cref="alwaysEnqueue"/> is <value>true</value>,
        /// then the action is always enqueued for a later invoke.
        /// </summary>
        /// <param name="action">the action to dispatch.</param>
        /// <param name="description">the description of the action to dispatch.</param>
        public void Dispatch(Action action, String description)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null) { return; }

            // On the UI thread, unless enqueueing is forced, the action runs inline. Its
            // exceptions then go straight to the caller without the policy.
            if (!_alwaysEnqueue && dispatcher.CheckAccess())
            {
                action.Invoke();
                return;
            }

            var dispInfo = DispatcherUtilities.CreateDispatchInfo<UIThreadDispatcher>(description);

            // BeginInvoke returns at once. The action runs later at _dispatcherPriority, and
            // failures go through Handler.
            dispatcher.BeginInvoke(_dispatcherPriority,
                                   (Action<Object>)(arg => Handler(dispInfo, action)),
                                   null);
        }

        /// <summary>
        /// Creates the timer that invokes its Tick event in UI thread.
        /// </summary>
        /// <param name="description">Text message to describe the timer.</param>
        /// <returns>
        /// the timer.
        /// </returns>
        public ITimer CreateTimer(String description)
        {
            // The timer is bound to the dispatcher resolved now. If none was ever found, this
            // throws InvalidOperationException.
            return new UIDispatcherTimerAdapter(_dispatcherPriority, this.GetDispatcher());
        }

        private static void Handler(DispatcherUtilities.DispatchInfo dispInfo, Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                dispInfo.UpdateException(ex);
                // When rethrown, the exception leaves the dispatcher's processing loop, where WPF
                // raises Dispatcher.UnhandledException.
                if (ex.Handle("UnhandledPolicy")) { throw; }
            }
        }

        /// <summary>
        /// Get the current UI dispatcher. It is not null if current application exists.
        /// </summary>
        private Dispatcher GetDispatcher()
        {
            // Application.Current is null after shutdown or outside a WPF application. The cache
            // keeps the last dispatcher seen, but a first call with no application throws.
            var application = Application.Current;
            if (application != null && application.Dispatcher != null)
            {
                // Cache the current dispatcher in order to use it next time after application instance
                // has gone.
                _cachedDispatcher = application.Dispatcher;
            }
            else if (_cachedDispatcher == null)
            {
                throw new InvalidOperationException("Could not define UI dispatcher.");
            }

            return _cachedDispatcher;
        }
    }
}
